/*
 * String helpers for form input and display: line breaks, whitespace and separator cleanup, phone
 * number splitting, API base URL extraction, credential and file Base64 encoding, initials and UTC
 * offset labels. One method rewrites the text of a Xamarin.Forms Entry in place so it reads as a
 * decimal number. The methods are static and stateless, except for the shared Random.
 * AddNextLineToText builds on RemoveConsecutiveCharacterFromText, GetBaseUrl and GetPrefixOnly
 * build on GetBetween, and GetMobileNumberOnly uses GetPrefixOnly and SubStringText.
 */
using SollaRia.Views.Popups;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SollaRia.Utils
{
    public class TextUtils
    {
        public static string AddNextLine(string text)
        {
            // IsNullOrWhiteSpace also covers null and empty, so whitespace-only text gives ""
            // rather than a newline; "abc" gives "abc\n".
            if (!string.IsNullOrEmpty(text) && !string.IsNullOrWhiteSpace(text))
            {
                return $"{text}\n";
            }
            return string.Empty;
        }
        public static string RemoveConsecutiveCharacterFromText(string text, string character)
        {
            string newString = string.Empty;
            if (!string.IsNullOrEmpty(text))
            {
                // The pattern matches a non-space character with one space on one side, repeated
                // one or more times in a row, and keeps only the bare character. For example, "a a
                // b" becomes "ab".
                newString = Regex.Replace(text, "((\\s)?(\\S)(?(2)|\\s))\\1+\\s?", "$3");
            }   

            return newString;
        }
        public static string AddNextLineToText(string text)
        {
            string newString = string.Empty;
            if (!string.IsNullOrEmpty(text))
            {
                // After repeated runs are collapsed, each "|" becomes a line break, so "A|B" gives
                // "A\nB".
                newString = RemoveConsecutiveCharacterFromText(text, "|").Replace("|", "\n");
            }
            return newString;
        }
        public static string RemoveMultipleFromText(string text, string character)
        {
            string newString = string.Empty;

            // Each ';', ',', tab or carriage return, and each pair of consecutive newlines, is
            // replaced by character. text must not be null, or Regex.Replace throws.
            Regex regex = new Regex(@"[;,\t\r]|[\n]{2}");

            newString = regex.Replace(text, character);

            return newString;
        }
        public static string RemoveMultipleCharacterFromText(string text, string character)
        {
            string newString = string.Empty;
            RegexOptions options = RegexOptions.None;
            // Only the space character is matched, not tabs. Runs of two or more spaces become
            // character, so "a   b" with "-" gives "a-b".
            Regex regex = new Regex("[ ]{2,}", options);

            newString = regex.Replace(text, character);
            return newString;
        }
        public static string GetDateString()
        {
            string returnString = string.Empty;
            var dateTime = DateTime.Now;
            // The result follows the current culture's date format, with slashes and colons
            // removed and spaces turned into underscores.
            return dateTime.ToString().Replace("/", string.Empty).Replace(":", string.Empty).Replace(" ", "_");
        }
        public static bool CheckTextIsDigit(string text)
        {
            // Parses with the current culture, so signs, decimals and exponents count as digits
            // here. Null or empty text returns false.
            return double.TryParse(text, out _);
        }
        public static char GetLastCharacterInText(string text)
        {
            // A space is returned for null, empty or whitespace-only text. Otherwise trailing
            // whitespace is ignored, so "ab  " gives 'b'.
            char lastChar = ' ';
            if (!string.IsNullOrEmpty(text))
            {
                string trimmedText = text.Trim();
                int lastindex = trimmedText.Length;
                if (lastindex > 0)
                {
                    lastChar = trimmedText[lastindex - 1];
                }
            }
            return lastChar;
        }
        public static bool CheckLastCharacterIsLetter(char text)
        {
            return char.IsLetter(text);
        }
        public static bool CheckLastCharacterIsDigit(char text)
        {
            return char.IsDigit(text);
        }

        private static Random random = new Random();
        public static string RandomString(int length)
        {
            // Each of the length positions draws independently from 36 uppercase letters and
            // digits, so repeats are possible. A length of 0 gives "", and a negative length makes
            // Enumerable.Repeat throw.
            return new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length)
                .Select(s => s[random.Next(s.Length)]).ToArray());
        }
        public static string ConvertCredentialToBase64String(string username, string password)
        {
            // Produces "username:password" in Base64, the HTTP Basic credential form. ASCII
            // encoding turns non-ASCII characters into '?'.
            return Convert.ToBase64String(Encoding.ASCII.GetBytes(username + ":" + password));
        }
        public static string GetBetween(string strSource, string strStart, string strEnd)
        {
            // Returns the text between the first strStart and the next strEnd after it: ("a[bc]d",
            // "[", "]") gives Start 2, End 4 and "bc". It returns null when either marker is
            // missing, and strEnd must also occur after strStart.
            if (strSource.Contains(strStart) && strSource.Contains(strEnd))
            {
                int Start, End;
                Start = strSource.IndexOf(strStart, 0) + strStart.Length;
                End = strSource.IndexOf(strEnd, Start);
                return strSource.Substring(Start, End - Start);
            }
            else
            {
                return null;
            }
        }

        public static string GetBaseUrl(string apiUrl)
        {
            // Prefixing "#" puts the start marker at index 0, so the result is everything before
            // the first "/api/": "srv/api/users" gives "srv/api/". Without "/api/", GetBetween
            // returns null and the result is just "/api/".
            var baseUrl = GetBetween(apiUrl.Insert(0, "#"), "#", "/api/");

            return baseUrl + "/api/";
        }

        public static string SubStringText(string text, int index, int length)
        {

            // Throws ArgumentOutOfRangeException when index and length fall outside text.
            return text.Substring(index, length);
        }
        public static string GetPrefixOnly(string mobilenumber)
        {
            string prefix = null;
            if (mobilenumber.Contains("+"))
            {
                // Takes the text from the first "+" up to the next space, so "+44 123" gives
                // "+44". With no space at all, GetBetween returns null and the prefix is just "+".
                prefix = "+" + GetBetween(mobilenumber, "+", " ");
            }
            return prefix;
        }
        public static string GetMobileNumberOnly(string _mobilenumber)
        {
            string Number = null;
            var prefix = _mobilenumber != null ? GetPrefixOnly(_mobilenumber) : null;
            if (prefix != null)
            {
                // Spaces are removed before the prefix length is cut from the front, so the prefix
                // is assumed to start the number. "+44 123 456" gives "+44123456", length 9 minus
                // 3, and then "123456".
                var xmobile = _mobilenumber.Replace(" ", string.Empty);
                var len = xmobile.Length - prefix.Length;
                Number = SubStringText(xmobile, prefix.Length, len);
            }
            else if (_mobilenumber != null)
            { Number = _mobilenumber.Replace(" ", string.Empty); }
            return Number;
        }

        public static string ConvertBoolToText(bool result)
        {
            string returnString;
            if (result)
            {
                // These spellings match what ConvertTextToBool accepts, since it compares
                // case-insensitively.
                returnString = "True";
            }
            else
            {
                returnString = "False";
            }
            return returnString;
        }
        public static bool ConvertTextToBool(string boolText)
        {
            bool returnBool;
            // Any casing of "true" gives true, and every other text gives false. Null throws on
            // ToLower.
            if (boolText.ToLower() == "true")
            {
                returnBool = true;
            }
            else
            {
                returnBool = false;
            }
            return returnBool;
        }
        public static string RemoveMultipleSpacesFromText(string text)
        {
            string returnString = string.Empty;
            RegexOptions options = RegexOptions.None;
            Regex regex = new Regex("[ ]{2,}", options);

            // Runs of two or more spaces become one space; tabs and newlines stay as they are.
            returnString = regex.Replace(text, " ");

            return returnString;
        }
        public static void SetStartWithDecimalEditText(Entry edittext)
        {
            if (!string.IsNullOrEmpty(edittext.Text))
            {
                // Removes every '-' and puts the cursor at 1, so negative numbers cannot be
                // entered.
                if (edittext.Text.StartsWith("-"))
                {
                    string newString = edittext.Text.Replace("-", string.Empty);
                    edittext.Text = newString;
                    edittext.CursorPosition = 1;
                }
                // A comma decimal separator becomes a dot before the checks below.
                if (edittext.Text.Contains(",")) { edittext.Text = edittext.Text.Replace(",", "."); }
                var fullStopsCount = edittext.Text.Count(f => f == '.');
                // ".5" becomes "0.5" with the cursor at 2, after the dot.
                if (edittext.Text.StartsWith("."))
                {
                    edittext.Text = "0" + edittext.Text;
                    edittext.CursorPosition = 2;
                }
                else if (fullStopsCount > 1 && edittext.Text.EndsWith("."))
                {
                    var newText = edittext.Text.TrimEnd('.');
                    edittext.Text = newText;
                }
            }
        }
        public static async Task<string> Base64Convert(string filePath)
        {
            // Storage read permission is requested before the whole file is read into memory and
            // encoded.
            await XamarinEssentialsUtils.CheckAndRequestPermissionAsync(new Permissions.StorageRead());
            return Convert.ToBase64String(File.ReadAllBytes(filePath));
        }
        public static bool IsEmailCorrectFormat(string email)
        {
            Regex regex = new Regex("^\\S+@\\S+\\.\\S+$");
            try
            {   return regex.IsMatch(email); }
            catch (Exception)
            { }
            return false;
        }
        public static string GetInitials(string firstName, string surname)
        {
            string result = string.Empty;
            try
            {
                // Takes the first letter of each name that is present, so ("Ann", "Lee") gives
                // "AL" and (null, "Lee") gives "L".
                if (!string.IsNullOrEmpty(firstName)) { result += firstName.Substring(0,1); }
                if (!string.IsNullOrEmpty(surname)) { result += surname.Substring(0,1); }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }
        public static string FormatTZ(TimeSpan? offset)
        {
            // Minutes are left out when they are zero.
            string minutes = offset?.Minutes == 0 ? string.Empty : offset?.Minutes.ToString();
            // No "+" is added for negative hours because the number prints its own minus sign:
            // +5:30 gives "(UTC+5h30)", and -5:00 gives "(UTC-5h)".
            return $"(UTC{(offset?.Hours < 0 ? string.Empty : "+")}{offset?.Hours}h{minutes})";
        }
    }
}
