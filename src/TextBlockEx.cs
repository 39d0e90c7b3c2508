/*
 * TextBlock that can flash itself for a set time by cycling its text color and pulsing its opacity
 * and size together, then restoring them. The constructor builds one storyboard and installs its
 * own ScaleTransform as the render transform. StartAnimation runs the storyboard and uses a
 * DispatcherTimer to stop it after AnimationTime seconds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace BraroVel
{
    public class TextBlockEx : TextBlock
    {
        /// <summary>
        /// Seconds the effect runs before the timer stops it; read on each StartAnimation call, so
        /// it must be set before that call.
        /// </summary>
        public double AnimationTime { get; set; } = 10;

        /// <summary>
        /// The same instance as RenderTransform; the scale animations reach it through that
        /// property path, and the stop handler resets it directly.
        /// </summary>
        private ScaleTransform scaleTransform;
        private Storyboard animation;

        private DispatcherTimer timer;

        public TextBlockEx()
        {
            timer = new DispatcherTimer();
            scaleTransform = new ScaleTransform();

            // 以文本中心为缩放中心
            this.RenderTransformOrigin = new Point(0.5, 0.5);

            // 设置文本变换
            this.RenderTransform = scaleTransform;

            animation = new Storyboard();

            // The target path resolves only while Foreground is a SolidColorBrush.
            var foregroundAnimation = new ColorAnimationUsingKeyFrames();
            foregroundAnimation.RepeatBehavior = RepeatBehavior.Forever;
            Storyboard.SetTarget(foregroundAnimation, this);
            Storyboard.SetTargetProperty(foregroundAnimation,
                new PropertyPath("(TextBlock.Foreground).(SolidColorBrush.Color)"));

            // Red at 0 s, blue at 0.5 s, lime at 1 s and red again at 1.5 s, so each 1.5-second
            // cycle ends on the color the next one starts with.
            foregroundAnimation.KeyFrames.Add(
                new LinearColorKeyFrame(Colors.Red, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
            foregroundAnimation.KeyFrames.Add(
                new LinearColorKeyFrame(Colors.Blue, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5))));
            foregroundAnimation.KeyFrames.Add(
                new LinearColorKeyFrame(Colors.Lime, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1))));
            foregroundAnimation.KeyFrames.Add(
                new LinearColorKeyFrame(Colors.Red, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1.5))));

            animation.Children.Add(foregroundAnimation); // 添加颜色变化的动画

            // 设置透明度动画
            var opacityAnimation = new DoubleAnimation();
            // Goes from 0.3 to 1 in one second and back, a two-second pulse repeated forever.
            opacityAnimation.From = 0.3;
            opacityAnimation.To = 1;
            opacityAnimation.Duration = TimeSpan.FromSeconds(1);
            opacityAnimation.AutoReverse = true; // 给动画添加反向效果
            opacityAnimation.RepeatBehavior = RepeatBehavior.Forever; // 动画的循环次数

            Storyboard.SetTarget(opacityAnimation, this);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath("Opacity"));

            animation.Children.Add(opacityAnimation); // 添加透明度动画

            // 设置大小动画
            var aniScaleX = new DoubleAnimation();
            aniScaleX.From = 0.85;
            aniScaleX.To = 1;

            aniScaleX.Duration = TimeSpan.FromSeconds(1);
            aniScaleX.AutoReverse = true;
            aniScaleX.RepeatBehavior = RepeatBehavior.Forever;

            Storyboard.SetTarget(aniScaleX, this);
            Storyboard.SetTargetProperty(aniScaleX,
                new PropertyPath(
                    "(UIElement.RenderTransform).(ScaleTransform.ScaleX)"));
            animation.Children.Add(aniScaleX);

            // Y rises to 1.05 while X stops at 1, so at the peak of each pulse the text is
            // slightly taller than its normal size.
            var aniScaleY = new DoubleAnimation();
            aniScaleY.From = 0.85;
            aniScaleY.To = 1.05;

            aniScaleY.Duration = TimeSpan.FromSeconds(1);
            aniScaleY.AutoReverse = true;
            aniScaleY.RepeatBehavior = RepeatBehavior.Forever;

            Storyboard.SetTarget(aniScaleY, this);
            Storyboard.SetTargetProperty(aniScaleY,
                new PropertyPath(
                    "(UIElement.RenderTransform).(ScaleTransform.ScaleY)"));
            animation.Children.Add(aniScaleY);
        }

        public void StartAnimation()
        {
            animation.Begin();
            // Captures the locally set brush so the stop handler can put it back.
            var foreGrd = this.Foreground;
            timer.Interval = TimeSpan.FromSeconds(AnimationTime);
            // Fires after one interval: it halts the storyboard, resets opacity, scale and brush,
            // then stops the timer so the handler runs once per start.
            timer.Tick += (s, args) =>
            {
                animation.Stop();
                this.Opacity = 1;
                scaleTransform.ScaleX = 1;
                scaleTransform.ScaleY = 1;
                this.Foreground = foreGrd;
                timer.Stop();
            };

            timer.Start();
        }
    }
}
