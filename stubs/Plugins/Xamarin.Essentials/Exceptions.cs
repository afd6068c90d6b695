// Stand-in for Xamarin.Essentials' exceptions: a feature the phone lacks, a permission the user refused.
using System;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message)
        {
        }
    }

    public class PermissionException : UnauthorizedAccessException
    {
    }
}
