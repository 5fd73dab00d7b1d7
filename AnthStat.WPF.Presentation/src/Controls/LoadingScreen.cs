/*
 * A templated control that shows a title, a message and a progress value. The static constructor
 * points its default style key at this type, so its look comes from a theme style keyed to
 * LoadingScreen. The three values are dependency properties, so they can be bound and read by the
 * template, and each change invalidates measure, arrange and render.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace AnthStat.WPF.Presentation.Controls
{
    public class LoadingScreen: Control
    {
        public string Title
        {
            get { return this.GetValue(TitleProperty).ToString(); }
            set { this.SetValue(TitleProperty, value); }
        }

        public string Message
        {
            get { return this.GetValue(MessageProperty).ToString(); }
            set { this.SetValue(MessageProperty, value); }
        }

        public double Progress
        {
            get { return Convert.ToDouble(this.GetValue(ProgressProperty)); }
            set
            {
                this.SetValue(ProgressProperty, value);

            }
        }

        /// <summary>
        /// Title and Message default to an empty string, so their getters return "" until a value
        /// is set.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(LoadingScreen),
            new FrameworkPropertyMetadata(string.Empty,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsArrange |
                FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(LoadingScreen),
            new FrameworkPropertyMetadata(string.Empty,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsArrange |
                FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ProgressProperty =
            DependencyProperty.Register("Progress", typeof(double), typeof(LoadingScreen),
            new FrameworkPropertyMetadata(0d,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsArrange |
                FrameworkPropertyMetadataOptions.AffectsRender));

        static LoadingScreen()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LoadingScreen), new FrameworkPropertyMetadata(typeof(LoadingScreen)));
        }
    }
}
