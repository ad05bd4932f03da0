/*
 * List index helpers: Access either wraps an index around the list or clamps it to the first or
 * last element.
 */
using System.Collections.Generic;

namespace Teldalix.SuperSplines.Extensions {
    internal static class ListAccessExtension {
        public static T Access<T>(this IList<T> array, int index, bool loop) {
            var n = array.Count;
            if (loop) {
                // The double modulo wraps negative indices: -1 with 5 items gives 4; an empty list
                // divides by zero.
                return array[(index % n + n) % n];
            }
            return index < 0 ? array[0] : index >= n ? array[n - 1] : array[index];
        }
        
        public static bool IsWrongLength<T>(this IList<T> array, int size) => array == null || (array.Count != size);
    }
}
