/*
 * Drives a first-run intro carousel of eight fixed slides and exposes commands that a view binds
 * to for stepping, removing a slide and leaving for the login page. The constructor builds the
 * slide list and wires each command to a lambda or method. Paging goes through CurrentIndex, whose
 * setter raises its own change notification and then recomputes which of the back, next and start
 * buttons are visible from the new position. PanPositionChangedCommand refuses to move while
 * either running flag is set. GoToLastCommand disables itself for the duration of its navigation
 * call.
 */
using Acr.UserDialogs;
using SollaRia.i18n;
using SollaRia.Models;
using SollaRia.Services;
using SollaRia.Utils;
using SollaRia.Views;
using PanCardView.Extensions;
using Rg.Plugins.Popup.Contracts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SollaRia.ViewModels
{
    public class IntroCarouselViewModel : BaseViewModel ,INotifyPropertyChanged
    {
        IApiService _apiService;
        int _currentIndex;
        int _imageCount = 1078;
        bool showbackbutton;
        bool shownextbutton;
        bool showstartbutton;
       
        /// <summary>
        /// The property setters in this class raise this event directly, each passing its own
        /// property name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Starts true so GoToLastCommand is enabled as soon as the view binds to it; only
        /// CanInitiateOnGoToLast changes it.
        /// </summary>
        bool _canGoToLastCommand = true;

        public IntroCarouselViewModel(INavigation navigation, IUserDialogs dialogs, IPopupNavigation popupNavigation, IApiService apiService)
        {
            _apiService = apiService;
            Navigation = navigation;
            Dialogs = dialogs;
            PopupNavigation = popupNavigation;

            // Slide order matters: ShowHideButtons treats position 0 as the first slide and 7 as
            // the last, which matches these eight entries.
            Items = new ObservableCollection<CarouselModel>
                        {
                             new CarouselModel
                                {backgroundImage = $"resource://SollaRia.Resources.Intro_Immigration.svg",
                                 showskipbutton = true,
                                    title = AppResource.INTRO_CAROUSEL_IMMIGRATION_TITLE,
                                    description = AppResource.INTRO_CAROUSEL_IMMIGRATION_DESC
                                    },
                                new CarouselModel
                                {backgroundImage = $"resource://SollaRia.Resources.Intro_departure_assistance.svg",
                                 showskipbutton = true,
                                    title = AppResource.INTRO_CAROUSEL_DEPARTURE_TITLE,
                                    description = AppResource.INTRO_CAROUSEL_DEPARTURE_DESC 
                                    },

                                new CarouselModel
                                {backgroundImage = $"resource://SollaRia.Resources.Intro_schools.svg",
                                 showskipbutton = true,
                                    title = AppResource.INTRO_CAROUSEL_SCHOOL_TITLE,
                                    description = AppResource.INTRO_CAROUSEL_SCHOOL_DESC 
                                    },

                                
                                new CarouselModel
                                {backgroundImage = $"resource://SollaRia.Resources.Intro_settling_in.svg",
                                 showskipbutton = true,
                                    title = AppResource.INTRO_CAROUSEL_SETTLING_IN_TITLE,
                                    description = AppResource.INTRO_CAROUSEL_SETTLING_IN_DESC 
                                    },

                                new CarouselModel
                                {backgroundImage = $"resource://SollaRia.Resources.Intro_orientation_tour.svg",
                                 showskipbutton = true,
                                    title = AppResource.INTRO_CAROUSEL_ORIENTATION_TITLE,
                                    description = AppResource.INTRO_CAROUSEL_ORIENTATION_DESC 
                                    },
                                    new CarouselModel
                                {backgroundImage = $"resource://SollaRia.Resources.Intro_home_search.svg",
                                 showskipbutton = true,
                                    title = AppResource.INTRO_CAROUSEL_HOME_SEARCH_TITLE,
                                    description = AppResource.INTRO_CAROUSEL_HOME_SEARCH_DESC 
                                    },
                                new CarouselModel
                                {backgroundImage = $"resource://SollaRia.Resources.Intro_intercultural_training.svg",
                                 showskipbutton = true,
                                    title = AppResource.INTRO_CAROUSEL_TRAINING_TITLE,
                                    description = AppResource.INTRO_CAROUSEL_TRAINING_DESC 
                                    },
                                new CarouselModel
                                {backgroundImage = $"resource://SollaRia.Resources.Intro_spouse_assistance.svg",
                                 showskipbutton = true,
                                    title = AppResource.INTRO_CAROUSEL_SPOUSAL_TITLE,
                                    description = AppResource.INTRO_CAROUSEL_SPOUSAL_DESC 
                                    },
                        };

            // The parameter is read as a direction: its text must parse as a bool, so "True" steps
            // forward one slide and "False" steps back one.
            this.PanPositionChangedCommand = new Command<object>(v =>
            {
                // This first record is written before the running-flag gate, so it also logs calls
                // that are then ignored.
                AppCenterUtils.TrackEvent(nameof(IntroCarouselViewModel) + ".PanPositionChangedCommand", new Dictionary<string, string>
                {
                    { nameof(this.IsAutoAnimationRunning), this.IsAutoAnimationRunning.ToString() },
                    { nameof(this.IsUserInteractionRunning), this.IsUserInteractionRunning.ToString() },
                });

                // While an animation or drag is in progress the request is dropped, not queued, so
                // the index cannot shift under a running transition.
                if (this.IsAutoAnimationRunning || this.IsUserInteractionRunning)
                {
                    Debug.WriteLine("Animation is runnning... Please wait.");

                    return;
                }
                AppCenterUtils.TrackEvent(nameof(IntroCarouselViewModel) + ".PanPositionChangedCommand", new Dictionary<string, string>
                {
                    { nameof(v), v.ToString() },
                    { nameof(this.CurrentIndex), this.CurrentIndex.ToString() },
                });
                // bool.Parse accepts only "True" or "False" (any case, surrounding spaces allowed)
                // and throws FormatException on any other text.
                var index = this.CurrentIndex + ((bool.Parse(v.ToString())) ? 1 : -1);

                // Out-of-range moves are ignored rather than wrapped: at index 7 with eight items,
                // stepping forward gives 8, which is not below Items.Count, so nothing changes.
                if (index < 0 || index >= Items.Count)
                {
                    return;
                }

                // Going through the property, not the field, raises the change notification and
                // refreshes the button flags.
                this.CurrentIndex = index;
            });

            this.RemoveCurrentItemCommand = new Command(() =>
            {
                AppCenterUtils.TrackEvent(nameof(IntroCarouselViewModel) + ".RemoveCurrentItemCommand", new Dictionary<string, string>
                {
                    { nameof(this.Items) + ".Any()", this.Items.Any().ToString() },
                });
                // Guards against an empty list before the index is computed and RemoveAt is
                // called.
                if (!Items.Any())
                {
                    Debug.WriteLine("No item(s) on the list.");

                    return;
                }

                // The index handed to RemoveAt is CurrentIndex passed through the ToCyclicalIndex
                // extension together with the current item count.
                this.Items.RemoveAt(this.CurrentIndex.ToCyclicalIndex(this.Items.Count));
            });

            // The canExecute delegate reads the flag on every query, so it reflects the latest
            // value once ChangeCanExecute has been raised.
            this.GoToLastCommand = new Command(async () => await GoToLast(), () => _canGoToLastCommand);
        }

        /// <summary>
        /// Disables its own command, records the trigger, pushes the login page without animation
        /// and then enables the command again.
        /// </summary>
        async Task GoToLast()
        {
            // Disabling comes before the push so that repeated taps during the await cannot start
            // a second navigation.
            CanInitiateOnGoToLast(false);

            AppCenterUtils.TrackTriggerEvent(this);

            await this.Navigation?.PushAsync(new LoginPage(), false);

            // Runs only after PushAsync completes, which keeps the command disabled for the whole
            // navigation.
            CanInitiateOnGoToLast(true);
        }

        public ICommand PanPositionChangedCommand { get; }

        public ICommand RemoveCurrentItemCommand { get; }

        public ICommand GoToLastCommand { get; }

        /// <summary>
        /// Updates the flag and then raises ChangeCanExecute so that bound controls query
        /// canExecute again; the cast holds because the constructor assigns a Command.
        /// </summary>
        void CanInitiateOnGoToLast(bool value)
        {
            _canGoToLastCommand = value;
            ((Command)GoToLastCommand).ChangeCanExecute();
        }

        /// <summary>
        /// Reading returns the stored field; writing has the side effects described in the setter.
        /// </summary>
        public int CurrentIndex
        {
            get
            {
                return _currentIndex;
            }
            set
            {
                // The notification is raised before the buttons are updated, so listeners see the
                // new index before the visibility flags change.
                _currentIndex = value;PropertyChanged?.Invoke(this , new PropertyChangedEventArgs(nameof(CurrentIndex)));
                ShowHideButtons(CurrentIndex);
            }
        }

        /// <summary>
        /// Read by PanPositionChangedCommand as a gate. Neither this flag nor
        /// IsUserInteractionRunning raises a change notification when set.
        /// </summary>
        public bool IsAutoAnimationRunning { get; set; }

        public bool IsUserInteractionRunning { get; set; }

        public ObservableCollection<CarouselModel> Items { get; }

        /// <summary>
        /// The back, next and start flags are set only by ShowHideButtons, which runs on every
        /// CurrentIndex write.
        /// </summary>
        public bool ShowBackButton
        {
            get { return showbackbutton; }
            set { showbackbutton = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowBackButton))); }
        }
        public bool ShowNextButton
        {
            get { return shownextbutton; }
            set { shownextbutton = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowNextButton))); }
        }
        public bool ShowStartButton
        {
            get { return showstartbutton; }
            set { showstartbutton = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowStartButton))); }
        }
        /// <summary>
        /// Maps a slide position to button visibility: 0 shows only next, 1 to 6 show back and
        /// next, and 7 shows back and start. Any other value leaves all three flags unchanged. The
        /// ranges are fixed numbers and are not derived from Items.Count.
        /// </summary>
        public void ShowHideButtons(int indexAt)
        {
            if (indexAt == 0)
            {
                ShowBackButton = false;
                ShowNextButton = true;
                ShowStartButton = false;
                // Each setter above has already raised its own event, so listeners receive every
                // notification twice.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowBackButton)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowNextButton)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowStartButton)));
            }
            else if (indexAt == 1 || indexAt == 2 ||indexAt == 3 || indexAt == 4 || indexAt == 5 || indexAt == 6)
            {
                ShowBackButton = true;
                ShowNextButton = true;
                ShowStartButton = false;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowBackButton)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowNextButton)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowStartButton)));
            }
            else if (indexAt == 7)
            {
                // Position 7 is the last of the eight slides, so next gives way to start.
                ShowBackButton = true;
                ShowNextButton = false;
                ShowStartButton = true;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowBackButton)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowNextButton)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowStartButton)));
            }
        }

       
    }
}
