/*
 * Sends App Center analytics events and error reports. Both TrackEvent overloads merge a base
 * dictionary with the caller's optional properties and send the result under one fixed event name.
 * Callers differ only in which base keys they add: the string overload adds an fn key, while
 * TrackTriggerEvent builds class path, class name, caller line and function name and passes them
 * to the dictionary overload. Failures inside the tracking methods go to Utils.HandleError instead
 * of reaching the caller. TrackErrorException has no such guard.
 */
using SollaRia.Exceptions;
using SollaRia.Helpers;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace SollaRia.Utils
{
    public class AppCenterUtils
    {

        /// <summary>
        /// When the caller frame's method has this name, as the body of an async method or iterator
        /// does, the reflected type's name is read instead.
        /// </summary>
        private const string MethodMoveNext = "MoveNext";

        public static void TrackEvent(string functionName, Dictionary<string, string> properties = null)
        {
            try
            {
                // Create base parameters
                Dictionary<string, string> baseParams = new Dictionary<string, string>();
                baseParams.Add("fn", functionName);

                // Concat bases and custom together
                if (properties != null)
                {
                    // Concat keeps duplicate keys, so ToDictionary throws if properties also
                    // contains an fn key. That exception is caught below and no event is sent.
                    properties = baseParams.Concat(properties)
                        .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                } else
                {
                    properties = baseParams;
                }
                // Track with AppCenter
                Analytics.TrackEvent("Analytics.TrackEvent_As_Daily_Distinct_Evs_200", properties);
            } catch (Exception ex)
            {
                Utils.HandleError(ex);
            }
        }

        /// <summary>
        /// lineNumber is filled in at the call site through CallerLineNumber when it is not passed.
        /// The stack walk below runs only when functionName is null or empty, and frame 1 there is
        /// the method that called this one.
        /// </summary>
        public static void TrackTriggerEvent<T>(T modelName, string functionName = null, Dictionary<string, string> properties = null, [CallerLineNumber] int lineNumber = 0)
        {
            try
            {
                Dictionary<string, string> eventParams = new Dictionary<string, string>();

                string classPath = modelName.GetType().FullName;
                string name = modelName.GetType().Name;

                eventParams.Add("Class Path", classPath);
                eventParams.Add("Class Name", name);
                eventParams.Add("Line No", lineNumber.ToString());

                if (!string.IsNullOrEmpty(functionName))
                {
                    eventParams.Add("Function Name", functionName);
                }
                else
                {
                    var method = new StackTrace().GetFrame(1).GetMethod();
                    var tempFnName = method?.Name;
                    // For MoveNext the method's own name says nothing about the caller, so the
                    // reflected type's name takes its place.
                    if (MethodMoveNext.Equals(tempFnName))
                    {
                        tempFnName = method?.ReflectedType.Name;
                    }
                    if (!string.IsNullOrEmpty(tempFnName))
                    {
                        // The text TextUtils.GetBetween returns for the < and > markers is
                        // preferred. If that is null or empty, the raw name is kept, and no
                        // Function Name key is added when even the raw name is empty.
                        var finalFunctionName = TextUtils.GetBetween(tempFnName, "<", ">");
                        eventParams.Add("Function Name", string.IsNullOrEmpty(finalFunctionName) ? tempFnName : finalFunctionName);
                    }
                }
                TrackEvent(eventParams, properties);
            }
            catch (Exception ex)
            {
                Utils.HandleError(ex);
            }
        }


        /// <summary>
        /// Uses the same merge as the string overload, but the base dictionary is built by the
        /// caller. A key present in both dictionaries makes ToDictionary throw, which is caught and
        /// handed to HandleError.
        /// </summary>
        public static void TrackEvent(Dictionary<string, string> fnDictionary, Dictionary<string, string> properties = null)
        {
            try
            {
                // Concat bases and custom together
                if (properties != null)
                {
                    properties = fnDictionary.Concat(properties)
                      .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                }
                else
                {
                    properties = fnDictionary;
                }
                // Track with AppCenter
                Analytics.TrackEvent("Analytics.TrackEvent_As_Daily_Distinct_Evs_200", properties);
            }
            catch (Exception ex)
            {
                Utils.HandleError(ex);
            }
        }

        public static void TrackErrorException(Exception ex)
        {
            Type here = ex.GetType();
            // This is an exact type comparison, so only an ApiException itself gets the
            // StatusCode, Message and Uri properties, and a subclass falls to the stack-trace
            // branch. ex must not be null, since GetType is called outside any try.
            if (typeof(ApiException).Equals(here))
            {
                ApiException x = (ApiException)ex;
                // Track with AppCenter
                Crashes.TrackError(x, new Dictionary<string, string> {
                { "StatusCode", x.StatusCode.ToString()},
                { "Message", x?.Name },
                { "Uri",  x?.Content }
            });
            }
            else
            {
                // Track with AppCenter
                Crashes.TrackError(ex, new Dictionary<string, string> {
                { "StackTrace", ex.StackTrace }
            });
            }
        }
    }
}
