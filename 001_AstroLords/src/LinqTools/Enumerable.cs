using System;
using System.Collections;
using System.Collections.Generic;

namespace LinqTools
{
    /// <summary>
    /// The query helpers the game calls on lists, arrays and dictionaries, as extension methods or
    /// directly. Each gives what the same-named System.Linq query gives.
    /// </summary>
    public static class Enumerable
    {
        public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return System.Linq.Enumerable.Where(source, predicate);
        }

        public static IEnumerable<TResult> Select<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector)
        {
            return System.Linq.Enumerable.Select(source, selector);
        }

        public static IEnumerable<TResult> SelectMany<T, TResult>(this IEnumerable<T> source, Func<T, IEnumerable<TResult>> selector)
        {
            return System.Linq.Enumerable.SelectMany(source, selector);
        }

        public static bool Any<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return System.Linq.Enumerable.Any(source, predicate);
        }

        public static bool All<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return System.Linq.Enumerable.All(source, predicate);
        }

        public static T First<T>(this IEnumerable<T> source)
        {
            return System.Linq.Enumerable.First(source);
        }

        public static T First<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return System.Linq.Enumerable.First(source, predicate);
        }

        public static T FirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return System.Linq.Enumerable.FirstOrDefault(source, predicate);
        }

        public static T Last<T>(this IEnumerable<T> source)
        {
            return System.Linq.Enumerable.Last(source);
        }

        public static List<T> ToList<T>(this IEnumerable<T> source)
        {
            return System.Linq.Enumerable.ToList(source);
        }

        public static T[] ToArray<T>(this IEnumerable<T> source)
        {
            return System.Linq.Enumerable.ToArray(source);
        }

        public static IEnumerable<T> OrderBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            return System.Linq.Enumerable.OrderBy(source, keySelector);
        }

        public static IEnumerable<T> OrderByDescending<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            return System.Linq.Enumerable.OrderByDescending(source, keySelector);
        }

        public static IEnumerable<T> Except<T>(this IEnumerable<T> first, IEnumerable<T> second)
        {
            return System.Linq.Enumerable.Except(first, second);
        }

        public static IEnumerable<T> Union<T>(this IEnumerable<T> first, IEnumerable<T> second)
        {
            return System.Linq.Enumerable.Union(first, second);
        }

        public static TAccumulate Aggregate<T, TAccumulate>(this IEnumerable<T> source, TAccumulate seed, Func<TAccumulate, T, TAccumulate> func)
        {
            return System.Linq.Enumerable.Aggregate(source, seed, func);
        }

        public static float Sum<T>(this IEnumerable<T> source, Func<T, float> selector)
        {
            return System.Linq.Enumerable.Sum(source, selector);
        }

        public static IEnumerable<TResult> OfType<TResult>(this IEnumerable source)
        {
            return System.Linq.Enumerable.OfType<TResult>(source);
        }

        public static IEnumerable<TResult> Cast<TResult>(this IEnumerable source)
        {
            return System.Linq.Enumerable.Cast<TResult>(source);
        }
    }
}
