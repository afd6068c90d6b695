/*
 * Shared string constants: action identifiers, and the res value checked to recognise an OK API
 * result.
 */
namespace SollaRia
{
    public static class ApiRequestConstants
    {
        public static class Actions
        {
            public const string PROFILE_BACK = "PROFILE_BACK";
            public const string PROFILE_CHANGE_PWD = "PROFILE_CHANGE_PWD";
            public const string TAB_RESELECTED = "TAB_RESELECTED";
        }

        public static class ApiResResult
        {
            public static class res
            {
                public const string OK = "OK";
            }
        }
    }
}
