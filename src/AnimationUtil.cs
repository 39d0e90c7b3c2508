/*
 * Cycles through a list of WPF elements, fading one in while the previous one fades out. Each call
 * to start advances a counter, picks the element at that count modulo the list length, and starts
 * two half-second opacity storyboards. After its delay, the fade-out method hides every element
 * except the one just shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace BraroVel {
    public class AnimationUtil {
        public AnimationUtil(List<FrameworkElement> elm) {
             elements=elm;
        }
        private List<FrameworkElement> elements;
        /// <summary>
        /// Counts calls to start that reached the animation step; its remainder by the list size
        /// picks the element to show.
        /// </summary>
        private Int32 count = 0;
        public void start()
        {
            if (elements == null || elements.Count < 1) {
                return;
            }

            // A single hidden element is just made visible, with no animation and no change to
            // count.
            if (elements.Count == 1 && elements[0].Visibility == Visibility.Hidden) {
                elements[0].Visibility = Visibility.Visible;
                return;
            }

           // With three elements, successive calls give index 0, 1, 2, 0; ut is the previous
           // index, wrapping from 0 to the last element, 2.
           Int32 index= count % elements.Count;

           StartAnimationIn(elements[index], 0.5f);

           Console.WriteLine(elements[index].Name);

           int ut = index == 0 ? elements.Count - 1 : index - 1;

            StartAnimationOut(elements[ut], 0.5f, index);


            count++;    
        }



        /// <summary>
        /// async void, so start does not wait for it; the element is made visible at once so the
        /// opacity rise from 0 to 1 can be seen.
        /// </summary>
        private async void StartAnimationIn(FrameworkElement element, float seconds)
        {
            Storyboard sb = new Storyboard();
            DoubleAnimation da = new DoubleAnimation()
            {
                Duration = new Duration(TimeSpan.FromSeconds(seconds)),
                From = 0,
                To = 1,
            };
            Storyboard.SetTargetProperty(da, new PropertyPath("Opacity"));

            sb.Children.Add(da);
            sb.Begin(element);

            element.Visibility = Visibility.Visible;
            await Task.Delay((int)(seconds * 1000));
        }

        private async void StartAnimationOut(FrameworkElement element, float seconds, int index)
        {
            Storyboard sb = new Storyboard();
            DoubleAnimation da = new DoubleAnimation()
            {
                Duration = new Duration(TimeSpan.FromSeconds(seconds)),
                From = 1,
                To = 0,
            };
            Storyboard.SetTargetProperty(da, new PropertyPath("Opacity"));

            sb.Children.Add(da);
            sb.Begin(element);

            // Hiding waits until the fade-out ends; index names the element just faded in, so it
            // stays visible while all others, including the faded one, become Hidden.
            await Task.Delay((int)(seconds * 1000));
            for (int i = 0; i < elements.Count; i++) {
                if (i != index) {
                    elements[i].Visibility = Visibility.Hidden;
                }
            }

        }
    }
}
