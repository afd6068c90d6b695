/*
 * Chooses a chat bubble template for each item from three templates. The templates are built once
 * per selector and reused for every message. The SfChat passed in is kept so that each call can
 * compare the message author with the chat's current user.
 */
using SollaRia.Views;
using Syncfusion.XForms.Chat;
using Xamarin.Forms;

namespace SollaRia.Helpers
{
    // Outgoing messages (the current user's) on one side, incoming on the other; the user's links are voice notes
    public class MessageTemplateSelector : ChatMessageTemplateSelector
    {
        private readonly SfChat chat;
        private readonly DataTemplate incomingTemplate = new DataTemplate(typeof(MessageChatIncomingTemplate));
        private readonly DataTemplate outgoingTemplate = new DataTemplate(typeof(MessageChatOutgoingTemplate));
        private readonly DataTemplate outgoingVoiceTemplate = new DataTemplate(typeof(MessageChatOutgoingVoiceTemplate));

        public MessageTemplateSelector(SfChat sfChat) : base(sfChat)
        {
            chat = sfChat;
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Any item that is not a TextMessage, null included, is left to the base selector.
            if (!(item is TextMessage message))
            {
                return base.OnSelectTemplate(item, container);
            }

            if (message.Author != chat.CurrentUser)
            {
                return incomingTemplate;
            }

            // Only TextMessage items reach this point, so the HyperlinkMessage test matches only
            // that subtype.
            return message is HyperlinkMessage ? outgoingVoiceTemplate : outgoingTemplate;
        }
    }
}
