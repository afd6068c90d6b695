// Stand-in for Xamarin.Forms: OnPlatform<T>/On, a value chosen by Device.RuntimePlatform.
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms
{
    public class OnPlatform<T>
    {
        public IList<On> Platforms { get; } = new List<On>();

        public static implicit operator T(OnPlatform<T> onPlatform)
        {
            var on = onPlatform.Platforms.FirstOrDefault(p => p.Platform != null && p.Platform.Contains(Device.RuntimePlatform));
            // When no platform matches, this stub returns default(T); Xamarin.Forms' OnPlatform
            // also has a Default property, which it returns in that case when set.
            return on == null ? default : (T)on.Value;
        }
    }

    public class On
    {
        public IList<string> Platform { get; set; }

        public object Value { get; set; }
    }
}
