/*
 * Holds a named pair of values and compares two objects of the same type property by property
 * through reflection. CompareObjectsAndGetDifferences returns one entry for each readable,
 * non-indexed public property whose two values differ. CheckChangesInObjects reduces that list to
 * a single yes or no.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SollaRia.Utils
{
    public class ObjectUtils
    {
        public string Name { get; set; }
        public object FirstValue { get; set; }
        public object SecondValue { get; set; }
        /// <summary>
        /// type and isPrimaryKey are set only by the four-argument constructor; entries produced by
        /// the comparison leave them at their defaults.
        /// </summary>
        public object type { get; set; }
        public bool isPrimaryKey { get; set; }

        public ObjectUtils(string name, object firstV, object secondV)
        {
            Name = name;
            FirstValue = firstV;
            SecondValue = secondV;
        }
        public ObjectUtils(string name, object firstV, object _type, bool isprimarykey)
        {
            Name = name;
            FirstValue = firstV;
            type = _type;
            isPrimaryKey = isprimarykey;
        }

        /// <summary>
        /// Renders an entry such as "Age : 30 --:--31", with the first value before the marker and
        /// the second after it.
        /// </summary>
        public override string ToString()
        {
            return $"{Name} : {FirstValue} --:--{SecondValue}";
        }
        public static bool CheckChangesInObjects<T>(T firstObj, T secondObj)
        {
            var returnProperty = false;
            // A difference counts only if its first value is non-null or its second value is not
            // the empty string. A property that went from null to "" is therefore ignored, while a
            // change from null to 5 still counts.
            var result = CompareObjectsAndGetDifferences(firstObj, secondObj).ToList().Where(c => c.FirstValue != null || !string.Empty.Equals(c.SecondValue)).ToList();
            if (result.Count > 0)
            {
                returnProperty = true;
            }
            return returnProperty;
        }
        public static List<ObjectUtils> CompareObjectsAndGetDifferences<T>(T firstObj, T secondObj)
        {
            var returnList = new List<ObjectUtils>();
            // Members are read from the static type T, not the runtime type, so properties that
            // exist only on a derived class are not compared. GetMembers() returns public instance
            // and static members.
            foreach (var memberInfo in typeof(T).GetMembers())
            {
                if (memberInfo.MemberType == System.Reflection.MemberTypes.Property)
                {
                    var propertyInfo = (System.Reflection.PropertyInfo)memberInfo;
                    // Indexers have getter parameters and are skipped, because GetValue with a
                    // null index array cannot read them.
                    if (propertyInfo.CanRead && (propertyInfo.GetGetMethod().GetParameters().Length == 0))
                    {
                        var firstValue = propertyInfo.GetValue(firstObj, null);
                        var secondValue = propertyInfo.GetValue(secondObj, null);

                        // object.Equals relies on each value's own Equals. Strings and boxed value
                        // types compare by value, while other reference types compare by reference
                        // unless they override Equals.
                        if (!object.Equals(firstValue, secondValue))
                        {
                            returnList.Add(new ObjectUtils(propertyInfo.Name, firstValue, secondValue));
                        }
                    }
                }
            }
            return returnList;
        }
    }
}
