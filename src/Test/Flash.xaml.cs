/*
 * Builds a window entirely in code that shows centred text animated by one shared storyboard, with
 * buttons at the bottom to start and stop it. The constructor makes a TextBlock whose
 * RenderTransform is the ScaleTransform field. It then adds four forever-repeating child
 * animations to the storyboard: colour, opacity and X and Y scale. Last, it sets the window's
 * content to a grid holding the text and the button row. Nothing moves until Start is clicked,
 * because the click handlers are the only places that call Begin and Stop on the storyboard.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;

namespace BraroVel.Test
{
    /// <summary>
    /// Flash.xaml 的交互逻辑
    /// </summary>
    public partial class Flash : Window
    {

        /// <summary>
        /// Created in the constructor and used by both click handlers; its four children all target
        /// animatedText.
        /// </summary>
        private Storyboard compositeAnimation;

        private TextBlock animatedText;
        /// <summary>
        /// Set as the text's RenderTransform so the scale animations' paths, which go through
        /// RenderTransform to ScaleTransform.ScaleX and ScaleY, resolve to this object.
        /// </summary>
        private ScaleTransform scaleTransform; 
        public Flash()
        {
            InitializeComponent();
            // 创建放大倍数和文本内容
            scaleTransform = new ScaleTransform();
            scaleTransform.ScaleX = 1.0;
            scaleTransform.ScaleY = 1.0;

            animatedText = new TextBlock();
            animatedText.Text = "Animated Text";
            animatedText.Foreground = Brushes.Red;
            animatedText.Opacity = 1.0; // 初始值为 1，完全可见
            animatedText.HorizontalAlignment = HorizontalAlignment.Center;
            animatedText.VerticalAlignment = VerticalAlignment.Center;
            // The scale centre is left at its default (0,0), so the text grows right and down from
            // its top-left corner rather than from its middle.
            animatedText.RenderTransform = scaleTransform; // 初始值为 1，表示不放大

            // 创建复合 Storyboard
            compositeAnimation = new Storyboard();

            // 创建文字闪烁颜色动画
            ColorAnimationUsingKeyFrames colorAnimation = new ColorAnimationUsingKeyFrames();
            colorAnimation.RepeatBehavior = RepeatBehavior.Forever; // 无限循环闪烁
            Storyboard.SetTarget(colorAnimation, animatedText);
            // The path goes through the Foreground brush into its Color, so Foreground must be a
            // SolidColorBrush, as set above.
            Storyboard.SetTargetProperty(colorAnimation, new PropertyPath("(TextBlock.Foreground).(SolidColorBrush.Color)"));
            // One colour cycle lasts 1.5 s: red at 0, linear to blue at 0.5, to lime at 1, back to
            // red at 1.5, so each repeat starts on the colour the last one ended on.
            colorAnimation.KeyFrames.Add(new LinearColorKeyFrame(Colors.Red, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0)))); // 红色
            colorAnimation.KeyFrames.Add(new LinearColorKeyFrame(Colors.Blue, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5)))); // 蓝色
            colorAnimation.KeyFrames.Add(new LinearColorKeyFrame(Colors.Lime, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1)))); // 绿色
            colorAnimation.KeyFrames.Add(new LinearColorKeyFrame(Colors.Red, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1.5)))); // 红色
            compositeAnimation.Children.Add(colorAnimation);

            // 创建文字淡入淡出动画
            DoubleAnimation opacityAnimation = new DoubleAnimation();
            opacityAnimation.From = 1.0;
            opacityAnimation.To = 0.3;
            // With AutoReverse one cycle is 2 s, 1 s down to 0.3 and 1 s back; against the 1.5 s
            // colour cycle the two line up again only every 6 s.
            opacityAnimation.Duration = TimeSpan.FromSeconds(1);
            opacityAnimation.AutoReverse = true;
            opacityAnimation.RepeatBehavior = RepeatBehavior.Forever;
            Storyboard.SetTarget(opacityAnimation, animatedText);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath("Opacity"));
            compositeAnimation.Children.Add(opacityAnimation);

            // 创建放大缩小动画
            DoubleAnimation scaleAnimationX = new DoubleAnimation();
            scaleAnimationX.From = 1.0;
            // Grows to 1.5 times size over 1 s and shrinks back; the Y animation uses the same
            // values and timing so the text keeps its proportions.
            scaleAnimationX.To = 1.5;
            scaleAnimationX.Duration = TimeSpan.FromSeconds(1);
            scaleAnimationX.AutoReverse = true;
            scaleAnimationX.RepeatBehavior = RepeatBehavior.Forever;
            Storyboard.SetTarget(scaleAnimationX, animatedText);
            Storyboard.SetTargetProperty(scaleAnimationX, new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleX)"));
            compositeAnimation.Children.Add(scaleAnimationX);

            DoubleAnimation scaleAnimationY = new DoubleAnimation();
            scaleAnimationY.From = 1.0;
            scaleAnimationY.To = 1.5;
            scaleAnimationY.Duration = TimeSpan.FromSeconds(1);
            scaleAnimationY.AutoReverse = true;
            scaleAnimationY.RepeatBehavior = RepeatBehavior.Forever;
            Storyboard.SetTarget(scaleAnimationY, animatedText);
            Storyboard.SetTargetProperty(scaleAnimationY, new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleY)"));
            compositeAnimation.Children.Add(scaleAnimationY);

            // 创建 Grid，并添加文字和按钮
            Grid grid = new Grid();
            // The text and the button panel share the grid's single cell; their alignments keep
            // them apart, the text centred and the panel at the bottom with a 20 margin.
            grid.Children.Add(animatedText);

            // 创建按钮
            StackPanel buttonPanel = new StackPanel();
            buttonPanel.Orientation = Orientation.Horizontal;
            buttonPanel.HorizontalAlignment = HorizontalAlignment.Center;
            buttonPanel.VerticalAlignment = VerticalAlignment.Bottom;
            buttonPanel.Margin = new Thickness(0, 0, 0, 20);

            Button startButton = new Button();
            startButton.Content = "Start Animation";
            startButton.Margin = new Thickness(10);
            startButton.Click += StartAnimation_Click;

            Button stopButton = new Button();
            stopButton.Content = "Stop Animation";
            stopButton.Margin = new Thickness(10);
            stopButton.Click += StopAnimation_Click;

            buttonPanel.Children.Add(startButton);
            buttonPanel.Children.Add(stopButton);

            grid.Children.Add(buttonPanel);

            // 将 Grid 添加到窗口中
            this.Content = grid;
        }
        private void StartAnimation_Click(object sender, RoutedEventArgs e)
        {
            // Begin starts all four children together; calling it again while running restarts
            // them from their first values.
            compositeAnimation.Begin();
        }

        private void StopAnimation_Click(object sender, RoutedEventArgs e)
        {
            compositeAnimation.Stop();
        }
    }
}
