/*
 * Reflection helpers that find model types by name, call their conversion or query methods, read
 * property and field metadata, and flatten an object or a list into name/value strings. The
 * conversion methods resolve a type through GetModelFullName and create an instance with its
 * parameterless constructor. They then invoke a named instance method that takes one string.
 * GetAllFieldObj and GetAllFieldList build keys shaped as (Model)variable.Property and values
 * shaped as TypeName_json.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Newtonsoft.Json;

namespace SollaRia.Utils
{
    public class ClassUtils
    {
        public static List<Object> ConvertJsonListToObjectList(string modelName, string jsonContentList)
        {
            List<Object> dataList = new List<Object>();
            try
            {
                // Type.GetType returns null for an unknown name, which makes CreateInstance throw.
                // That exception is rethrown unchanged, as are errors from the target method
                // (wrapped in TargetInvocationException) and from the IEnumerable cast.
                Type type = Type.GetType(GetModelFullName(modelName));
                object classInstance = Activator.CreateInstance(type);
                dataList = ((IEnumerable)type.GetMethod("ConvertJsonListToObjectList").Invoke(classInstance, new object[] { jsonContentList })).Cast<object>().ToList();
            }
            catch (Exception)
            {
                throw;//will be caught in callable method
            }
            return dataList;
        }

        public static Object ConvertJsonToObjectData(string modelName, string jsonContent)
        {
            object data = new object();
            try
            {
                Type type = Type.GetType(GetModelFullName(modelName));
                object classInstance = Activator.CreateInstance(type);
                data = type.GetMethod("ConvertJsonToObjectData").Invoke(classInstance, new object[] { jsonContent });
            }
            catch (Exception)
            {
                throw;//will be caught in callable method
            }
            return data;
        }



        public static Object ConvertJsonToApiBaseResponseObjData(string modelName, string jsonContent)
        {
            object data = new object();
            try
            {
                Type type = Type.GetType(GetModelFullName(modelName));
                object classInstance = Activator.CreateInstance(type);
                data = type.GetMethod("ConvertJsonToApiBaseResponseObjData").Invoke(classInstance, new object[] { jsonContent });
            }
            catch (Exception)
            {
                throw;//will be caught in callable method
            }
            return data;
        }

        /// <summary>
        /// Unlike the conversion methods, this one swallows failures and returns an empty list. An
        /// empty result can therefore mean a missing type or method, an error inside the method, or
        /// a method that returned nothing.
        /// </summary>
        public static List<Object> RetrieveAllByMethodName(string modelName, string methodName, string paramater)
        {
            List<Object> dataList = new List<Object>();
            try
            {

                Type type = Type.GetType(GetModelFullName(modelName));
                object classInstance = Activator.CreateInstance(type);
                dataList = ((IEnumerable)type.GetMethod(methodName).Invoke(classInstance, new object[] { paramater })).Cast<object>().ToList();

            }
            catch (Exception)
            {

            }
            return dataList;
        }

        public static Type GetModelType<T>()
        {
            return typeof(T);
        }

        public static string GetModelName<T>()
        {
            return typeof(T).Name;
        }
        
        public static string GetModelFullName(string modelname)
        {
            // Example: "Item" becomes "SolveNo.Models.LorneRio.Item, SolveNo". That is an
            // assembly-qualified name, so Type.GetType looks in the SolveNo assembly and not only
            // in the calling one.
            return "SolveNo.Models.LorneRio." + modelname + ", SolveNo";
        }

        /// <summary>
        /// Searches every loaded assembly for a type with a matching simple name, ignoring the
        /// namespace, and instantiates the first match. If several namespaces hold a type with that
        /// name, which one is picked depends on assembly and type order. CreateInstance throws if
        /// the type has no public parameterless constructor.
        /// </summary>
        public static object CreateByTypeName(String typeName)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies()
              .SelectMany(assembly => assembly.GetTypes())
              .Where(a => a.Name == typeName)
              .Select(a => a)
              .FirstOrDefault();

            if (type == null)
                throw new InvalidOperationException("Type not found");

            return Activator.CreateInstance(type);
        }

        /// <summary>
        /// Creates a throwaway instance only to get its type, then looks up a public instance
        /// property by case-insensitive name; returns null if none matches.
        /// </summary>
        public static PropertyInfo GetField(string field, string modelName)
        {
            return CreateByTypeName(modelName).GetType().GetProperty(field,
                BindingFlags.Public
                | BindingFlags.Instance
                | BindingFlags.IgnoreCase);
        }

        public static PropertyInfo GetFieldFromList(List<Object> list, string fieldName)
        {
            // Uses the first element's runtime type, so the list must not be empty (First throws
            // otherwise).
            return list.First().GetType().GetProperty(fieldName,
                BindingFlags.Public
                | BindingFlags.Instance
                | BindingFlags.IgnoreCase);
        }

        public static PropertyInfo GetFieldFromObj(Object obj, string fieldName)
        {
            return obj.GetType().GetProperty(fieldName,
                BindingFlags.Public
                | BindingFlags.Instance
                | BindingFlags.IgnoreCase);
        }


        public static FieldInfo GetConstantField(string field, string modelName)
        {
            // Static and FlattenHierarchy let this lookup find public constants and static fields,
            // including those declared on base classes.
            return CreateByTypeName(modelName).GetType().GetField(field,
                BindingFlags.Public | BindingFlags.Instance
                | BindingFlags.Static | BindingFlags.FlattenHierarchy
                | BindingFlags.IgnoreCase);
        }

        public static string GetMemberName<T, TValue>(Expression<Func<T, TValue>> memberAccess)
        {
            // Body must be a direct member access such as x => x.Name. If TValue is object and the
            // member is a value type, the body is a boxing Convert node and the cast throws
            // InvalidCastException.
            return ((MemberExpression)memberAccess.Body).Member.Name;
        }

        public static string GetDaoName(string modelName)
        {
            return modelName + "Dao";
        }


        public static Dictionary<string, string> GetAllFieldObj<T>(T objData, string variable = null)
        { 
            Dictionary<string, string> allFieldObj = new Dictionary<string, string>();
            string modelName = ClassUtils.GetModelName<T>();
            string variableFinal = !string.IsNullOrEmpty(variable) ? variable : string.Empty;


            // Example: for a Person with Age 5 and variable "p", the entry has key "(Person)p.Age"
            // and value "Int32_5". Properties whose type name is "List" are left out.
            foreach (PropertyInfo field in ReflectionUtils.GetAllProperties(GetModelType<T>()).Where(c => c.PropertyType.Name != "List").ToList()) {
                object value = field.GetValue(objData, null);
                string type = field.PropertyType.Name;
                string fieldName = field.Name;
                string json = JsonConvert.SerializeObject(value);

                allFieldObj.Add($"({modelName}){variableFinal}.{fieldName}",type + "_" + json);
            } 
            return allFieldObj;
        }

        public static Dictionary<string, string> GetAllFieldList<T> (List<T> dataList,string variable = null)
        {
           
            Dictionary<string, string> allFieldObj = new Dictionary<string, string>();
            string modelName = "List<" + ClassUtils.GetModelName<T>() + ">";
            string variableFinal = !string.IsNullOrEmpty(variable) ? variable : string.Empty;

            foreach (PropertyInfo field in ReflectionUtils.GetAllProperties(GetModelType<T>()).ToList())
            {
                string type = field.PropertyType.Name;
                string fieldName = field.Name;
                // Each element's value is serialized to JSON inside an anonymous object, whose
                // ToString gives "{ logName = json }"; those strings are then joined with commas.
                // Example: ages 5 and 7 give "Int32_{ logName = 5 },{ logName = 7 }".
                string value = ConvertListToString(dataList.Select(e => new { logName = JsonConvert.SerializeObject(field.GetValue(e, null)) }).Select(c => c.ToString()).ToList(),",");
                 
                allFieldObj.Add($"({modelName}){variableFinal}.{fieldName}", type + "_" + value);
            }
            return allFieldObj;
        }

        public static string ConvertListToString(List<string> list,string delimiter)
        {
            string result = "";
            // An empty list returns "" because Aggregate without a seed throws on empty input.
            // Otherwise ["a","b"] with "," gives "a,b".
            if (list.Count > 0)
            {
                result = list.Aggregate((i, j) => i + delimiter + j).ToString();
            }
            return result;
        }

    }
}
