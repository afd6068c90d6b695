/*
 * Builds the message list for a chat screen, fills it with a fixed set of text messages and one
 * hyperlink message, and exposes it with the current author for binding. The constructor wires the
 * tap command and then calls GetData, so Messages is already populated when the view model is
 * handed to a view. SfChatMsgs is a public field that the owning code must assign before UpdateUI
 * is called, because UpdateUI builds the message template selector from that control.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using SollaRia.Helpers;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Contracts;
using Syncfusion.XForms.Chat;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SollaRia.ViewModels
{
    public class MessageDetailsViewModel : BaseViewModel
    {
        /// <summary>
        /// Each Add in GetData raises a collection-changed event on this same instance; replacing
        /// the whole collection through Messages raises one property change instead.
        /// </summary>
        ObservableCollection<object> _messages = new ObservableCollection<object>();
        /// <summary>
        /// The messages that GetData attributes to the local user hold a reference to this same
        /// Author instance.
        /// </summary>
        Author _currentUser = new Author() { Name = "Alex" };
        /// <summary>
        /// Read by the command's can-execute predicate, so it decides whether taps on a message are
        /// accepted.
        /// </summary>
        bool _canTapMsgCommand = true;

        public SfChat SfChatMsgs;

        public ObservableCollection<object> Messages
        {
            get => _messages;
            set => SetProperty(ref _messages, value);
        }

        /// <summary>
        /// Assigning a new Author here does not change the Author on messages already added,
        /// because each of them keeps the instance it was given in GetData.
        /// </summary>
        public Author CurrentUser
        {
            get => _currentUser;
            set => SetProperty(ref _currentUser, value);
        }

        public MessageDetailsViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation)
        {
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;

            // The second lambda is the can-execute predicate; the command re-reads it only when
            // ChangeCanExecute is raised.
            OnTapMsgCommand = new Command<object>(async (object selectedMsg) => await OnTapMsg(selectedMsg), (object selectedMsg) => _canTapMsgCommand);

            // Runs after the command is created, so the command exists by the time any bound view
            // reads it.
            GetData();
        }

        public ICommand OnTapMsgCommand { get; }
        /// <summary>
        /// Raising ChangeCanExecute makes bound controls re-run the predicate from the constructor
        /// and enable or disable themselves to match.
        /// </summary>
        void CanInitiateOnTapMsg(bool value)
        {
            _canTapMsgCommand = value;

            ((Command)OnTapMsgCommand).ChangeCanExecute();
        }

        public void UpdateUI()
        {
            // Throws a NullReferenceException if SfChatMsgs has not been assigned yet.
            SfChatMsgs.MessageTemplate = new MessageTemplateSelector(SfChatMsgs);
        }

        async Task OnTapMsg(object selectedMsg)
        {
            // The command is disabled and then re-enabled in sequence, with nothing awaited in
            // between.
            CanInitiateOnTapMsg(false);

            CanInitiateOnTapMsg(true);
        }

        void GetData()
        {
            // Messages are appended in call order, and the list shows them in that order whatever
            // their DateTime values are.
            Messages.Add(new TextMessage()
            {
                Author = new Author() { Name = "Sam" },
                Text = "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua.\n\nUt enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat. Duis aute irure dolor in reprehenderit in voluptate velit esse cillum dolore eu fugiat nulla pariatur.\n\nExcepteur sint occaecat cupidatat non proident, sunt in culpa qui officia deserunt mollit anim id est laborum.",
                DateTime = new DateTime(2022, 9, 15, 11, 42, 0)
            });

            Messages.Add(new TextMessage()
            {
                Author = _currentUser,
                Text = "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua.\n\nUt enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat. Duis aute irure dolor in reprehenderit in voluptate velit esse cillum dolore eu fugiat nulla pariatur.\n\nExcepteur sint occaecat cupidatat non proident, sunt in culpa qui officia deserunt mollit anim id est laborum.",
                DateTime = new DateTime(2022, 9, 15, 11, 43, 0)
            });

            Messages.Add(new TextMessage()
            {
                Author = new Author() { Name = "Jordan" },
                Text = "2eme auteur",
                DateTime = new DateTime(2022, 9, 15, 22, 45, 0)
            });

            Messages.Add(new TextMessage()
            {
                Author = _currentUser,
                Text = "consectetur adipiscing elit",
                DateTime = new DateTime(2022, 9, 15, 11, 47, 0)
            });

            Messages.Add(new TextMessage()
            {
                Author = new Author() { Name = "Jordan" },
                Text = "2eme auteur",
                DateTime = new DateTime(2022, 9, 16, 22, 45, 0)
            });

            Messages.Add(new TextMessage()
            {
                Author = _currentUser,
                Text = "consectetur adipiscing elit",
                DateTime = new DateTime(2022, 9, 17, 11, 47, 0)
            });

            Messages.Add(new HyperlinkMessage()
            {
                Author = _currentUser,
                Text = "",
                DateTime = new DateTime(2022, 9, 17, 11, 49, 0),
                Url = ""
            });
        }
    }
}
