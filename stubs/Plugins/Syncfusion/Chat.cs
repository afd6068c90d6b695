// Stand-in for Syncfusion.SfChat.XForms (namespace Syncfusion.XForms.Chat): a conversation view showing one view per message.
using System;
using System.Collections;
using System.Windows.Input;
using Plugins;
using Xamarin.Forms;

namespace Syncfusion.XForms.Chat
{
    public class Author
    {
        public string Name { get; set; }
    }

    public class TextMessage
    {
        public Author Author { get; set; }
        public DateTime DateTime { get; set; }
        public string Text { get; set; }
    }

    public class HyperlinkMessage : TextMessage
    {
        public string Url { get; set; }
    }

    // Picks the template of each message; without an override a message shows as a label with its text.
    public class ChatMessageTemplateSelector : DataTemplate
    {
        /// <summary>
        /// Derives from DataTemplate here, not from Xamarin.Forms' DataTemplateSelector. Without an
        /// override, every message gets the same label bound to Text, whereas the library's
        /// selector picks its built-in incoming and outgoing message templates.
        /// </summary>
        public ChatMessageTemplateSelector(SfChat chat) => LoadTemplate = () => MessageLabel();

        /// <summary>
        /// A null from an override falls back to this selector's own label template, whereas
        /// Xamarin.Forms' DataTemplateSelector hands back whatever OnSelectTemplate returns.
        /// </summary>
        public DataTemplate SelectTemplate(object item, BindableObject container) => OnSelectTemplate(item, container) ?? this;

        protected virtual DataTemplate OnSelectTemplate(object item, BindableObject container) => this;

        internal static View MessageLabel()
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, nameof(TextMessage.Text));
            return label;
        }
    }

    // Logical children: one view per message of Messages, from MessageTemplate.
    public class SfChat : View
    {
        public static readonly BindableProperty MessagesProperty = BindableProperty.Create(nameof(Messages), typeof(IEnumerable), typeof(SfChat), null,
            propertyChanged: (b, o, n) => ((SfChat)b).messages.SetSource((IEnumerable)n));
        public static readonly BindableProperty CurrentUserProperty = BindableProperty.Create(nameof(CurrentUser), typeof(Author), typeof(SfChat), null);
        /// <summary>
        /// Only stored: nothing in this stub runs the command, whereas the library's SfChat
        /// executes it when a message is tapped.
        /// </summary>
        public static readonly BindableProperty MessageTappedCommandProperty = BindableProperty.Create(nameof(MessageTappedCommand), typeof(ICommand), typeof(SfChat), null);
        public static readonly BindableProperty MessageTemplateProperty = BindableProperty.Create(nameof(MessageTemplate), typeof(DataTemplate), typeof(SfChat), null,
            propertyChanged: (b, o, n) => ((SfChat)b).messages.Reset());
        public static readonly BindableProperty ShowTimeBreakProperty = BindableProperty.Create(nameof(ShowTimeBreak), typeof(bool), typeof(SfChat), false);
        public static readonly BindableProperty StickyTimeBreakProperty = BindableProperty.Create(nameof(StickyTimeBreak), typeof(bool), typeof(SfChat), true);

        readonly RealizedItems messages;

        public SfChat()
        {
            messages = new RealizedItems(CreateMessageView, InsertLogicalChild, RemoveLogicalChild);
        }

        public IEnumerable Messages { get => (IEnumerable)GetValue(MessagesProperty); set => SetValue(MessagesProperty, value); }
        public Author CurrentUser { get => (Author)GetValue(CurrentUserProperty); set => SetValue(CurrentUserProperty, value); }
        public ICommand MessageTappedCommand { get => (ICommand)GetValue(MessageTappedCommandProperty); set => SetValue(MessageTappedCommandProperty, value); }
        public DataTemplate MessageTemplate { get => (DataTemplate)GetValue(MessageTemplateProperty); set => SetValue(MessageTemplateProperty, value); }
        public bool ShowTimeBreak { get => (bool)GetValue(ShowTimeBreakProperty); set => SetValue(ShowTimeBreakProperty, value); }
        public bool StickyTimeBreak { get => (bool)GetValue(StickyTimeBreakProperty); set => SetValue(StickyTimeBreakProperty, value); }

        View CreateMessageView(object message)
        {
            var template = MessageTemplate is ChatMessageTemplateSelector selector ? selector.SelectTemplate(message, this) : MessageTemplate;
            if (template == null)
            {
                var label = ChatMessageTemplateSelector.MessageLabel();
                label.BindingContext = message;
                return label;
            }
            return ItemViews.Create(template, message);
        }
    }
}
