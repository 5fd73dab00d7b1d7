/*
 * A content control that carries a Title, a MessageBoxButton choice and accept, reject and cancel
 * commands as dependency properties, with its look supplied by the theme style keyed to this type.
 * This class invokes none of the commands itself; they take effect only through whatever the
 * template binds them to.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AnthStat.WPF.Presentation.Controls
{
    public class MessageBox: ContentControl
    {
        public string Title
        {
            // Title starts as an empty string, which ToString returns unchanged.
            get { return this.GetValue(TitleProperty).ToString(); }
            set { this.SetValue(TitleProperty, value); }
        }

        public MessageBoxButton MessageBoxButton
        {
            get { return (MessageBoxButton)this.GetValue(MessageBoxButtonProperty); }
            set { this.SetValue(MessageBoxButtonProperty, value); }
        }

        public ICommand AcceptCommand
        {
            get { return (ICommand)this.GetValue(AcceptCommandProperty); }
            set { this.SetValue(AcceptCommandProperty, value); }
        }

        public ICommand RejectCommand
        {
            get { return (ICommand)this.GetValue(RejectCommandProperty); }
            set { this.SetValue(RejectCommandProperty, value); }
        }

        public ICommand CancelCommand
        {
            get { return (ICommand)this.GetValue(CancelCommandProperty); }
            set { this.SetValue(CancelCommandProperty, value); }
        }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(MessageBox),
            new FrameworkPropertyMetadata(string.Empty,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsArrange |
                FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// MessageBoxButton defaults to OKCancel. As with Title, a change invalidates measure,
        /// arrange and render.
        /// </summary>
        public static readonly DependencyProperty MessageBoxButtonProperty =
            DependencyProperty.Register("MessageBoxButton", typeof(MessageBoxButton), typeof(MessageBox),
            new FrameworkPropertyMetadata(MessageBoxButton.OKCancel,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsArrange |
                FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The commands are registered without metadata, so each starts null and a change triggers
        /// no layout pass.
        /// </summary>
        public static readonly DependencyProperty AcceptCommandProperty =
            DependencyProperty.Register("AcceptCommand", typeof(ICommand), typeof(MessageBox));

        public static readonly DependencyProperty RejectCommandProperty =
            DependencyProperty.Register("RejectCommand", typeof(ICommand), typeof(MessageBox));

        public static readonly DependencyProperty CancelCommandProperty =
            DependencyProperty.Register("CancelCommand", typeof(ICommand), typeof(MessageBox));

        static MessageBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MessageBox), new FrameworkPropertyMetadata(typeof(MessageBox)));
        }
    }
}
