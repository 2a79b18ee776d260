global using ZMiniJSON = Legacy.Wellezo.Dravalin.ZMiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Legacy.Wellezo.Dravalin.ZMiniJSON {
    /// <summary>
    /// Minimal JSON reader and writer that does its work in one call. It reads and writes the same
    /// grammar as JsonCoroutine, whose parser and serializer it runs to the end.
    /// </summary>
    public static class Json {
        /// <summary>
        /// Parses the string json into a value
        /// </summary>
        /// <param name="json">A JSON string.</param>
        /// <returns>An List&lt;object&gt;, a Dictionary&lt;string, object&gt;, a double, a long, a string, null, true, or false</returns>
        public static object Deserialize(string json) {
            return JsonCoroutine.Deserialize( json );
        }

        /// <summary>
        /// Converts a Dictionary, a List, a string, a number or a bool to a JSON string. Returns
        /// null when enumerating a container fails.
        /// </summary>
        public static string Serialize(object obj) {
            return Serialize( obj, false );
        }

        /// <summary>
        /// Like Serialize, but each key of an object on a line of its own, indented by depth.
        /// </summary>
        public static string SerializeHumanReadable(object obj) {
            return Serialize( obj, true );
        }

        static string Serialize(object obj, bool makeHumanReadable) {
            JsonCoroutine.Serializer serializer = new JsonCoroutine.Serializer( obj );
            serializer.makeHumanReadable = makeHumanReadable;

            foreach (var o in serializer.Serialize()) {
                if (o is Exception) {
                    return null;
                }
            }

            return serializer.builder.ToString();
        }

        /// <summary>
        /// Returns an enumerator over a snapshot of the list when its type offers ToArray, so the
        /// list can change while the snapshot is written; otherwise the list's own enumerator. The
        /// ToArray method found for each type is kept in the cache under the given lock.
        /// </summary>
        public static IEnumerator GetSafeListEnumerator(object anArray, Dictionary<Type, MethodInfo> enumeratorDelegates, object enumeratorDelegatesLock) {
            Type type = anArray.GetType();
            MethodInfo toArray;

            lock (enumeratorDelegatesLock) {
                if (!enumeratorDelegates.TryGetValue( type, out toArray )) {
                    toArray = type.IsArray ? null : type.GetMethod( "ToArray", BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null );
                    enumeratorDelegates[type] = toArray;
                }
            }

            if (toArray != null) {
                IEnumerable snapshot = toArray.Invoke( anArray, null ) as IEnumerable;
                if (snapshot != null) {
                    return snapshot.GetEnumerator();
                }
            }

            return ((IEnumerable)anArray).GetEnumerator();
        }
    }
}
