// Stand-in for Xamarin.Forms: DataTemplate (makes a new view each time) and the cells some templates make.
using System;

namespace Xamarin.Forms
{
    public class DataTemplate
    {
        public DataTemplate() { }

        public DataTemplate(Type type) => LoadTemplate = () => Activator.CreateInstance(type);

        public DataTemplate(Func<object> loadTemplate) => LoadTemplate = loadTemplate;

        public Func<object> LoadTemplate { get; set; }

        /// <summary>
        /// With no LoadTemplate this stub throws NullReferenceException, whereas Xamarin.Forms
        /// throws InvalidOperationException.
        /// </summary>
        public object CreateContent() => LoadTemplate();
    }

    public abstract class Cell : Element { }

    [ContentProperty(nameof(View))]
    public class ViewCell : Cell
    {
        View view;

        public View View
        {
            get => view;
            set
            {
                if (view == value) return;
                RemoveLogicalChild(view);
                view = value;
                AddLogicalChild(value);
                OnPropertyChanged();
            }
        }
    }
}
