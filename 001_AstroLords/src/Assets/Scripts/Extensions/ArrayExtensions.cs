using System;

namespace Assets.Scripts.Extensions
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Runs the action on each element of the array, in order.
        /// </summary>
        public static void ForEach<T>(this T[] array, Action<T> action)
        {
            foreach (T item in array)
            {
                action(item);
            }
        }
    }
}
