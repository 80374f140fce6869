// Stand-in for AltLinq, the LINQ-style extension library that some scripts import instead of
// System.Linq. Each method hands on to System.Linq.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace AltLinq
{
	public static class AltLinqExtensions
	{
		public static IEnumerable<T> Where<T>(this IEnumerable<T> _Source, Func<T, bool> _Predicate) { return Enumerable.Where(_Source, _Predicate); }
		public static IEnumerable<R> Select<T, R>(this IEnumerable<T> _Source, Func<T, R> _Selector) { return Enumerable.Select(_Source, _Selector); }
		public static IEnumerable<R> SelectMany<T, R>(this IEnumerable<T> _Source, Func<T, IEnumerable<R>> _Selector) { return Enumerable.SelectMany(_Source, _Selector); }
		public static T FirstOrDefault<T>(this IEnumerable<T> _Source) { return Enumerable.FirstOrDefault(_Source); }
		public static T FirstOrDefault<T>(this IEnumerable<T> _Source, Func<T, bool> _Predicate) { return Enumerable.FirstOrDefault(_Source, _Predicate); }
		public static bool Any<T>(this IEnumerable<T> _Source) { return Enumerable.Any(_Source); }
		public static bool Any<T>(this IEnumerable<T> _Source, Func<T, bool> _Predicate) { return Enumerable.Any(_Source, _Predicate); }
		public static int Count<T>(this IEnumerable<T> _Source) { return Enumerable.Count(_Source); }
		public static int Count<T>(this IEnumerable<T> _Source, Func<T, bool> _Predicate) { return Enumerable.Count(_Source, _Predicate); }
		public static bool Contains<T>(this IEnumerable<T> _Source, T _Value) { return Enumerable.Contains(_Source, _Value); }
		public static IEnumerable<T> Cast<T>(this IEnumerable _Source) { return Enumerable.Cast<T>(_Source); }
		public static IEnumerable<T> OfType<T>(this IEnumerable _Source) { return Enumerable.OfType<T>(_Source); }
		public static IEnumerable<T> Except<T>(this IEnumerable<T> _Source, IEnumerable<T> _Other) { return Enumerable.Except(_Source, _Other); }
		public static IEnumerable<T> Take<T>(this IEnumerable<T> _Source, int _Count) { return Enumerable.Take(_Source, _Count); }
		public static IEnumerable<T> DistinctBy<T, K>(this IEnumerable<T> _Source, Func<T, K> _Key) { return Enumerable.DistinctBy(_Source, _Key); }
		public static IOrderedEnumerable<T> OrderBy<T, K>(this IEnumerable<T> _Source, Func<T, K> _Key) { return Enumerable.OrderBy(_Source, _Key); }
		public static IOrderedEnumerable<T> OrderByDescending<T, K>(this IEnumerable<T> _Source, Func<T, K> _Key) { return Enumerable.OrderByDescending(_Source, _Key); }
		public static T Last<T>(this IEnumerable<T> _Source) { return Enumerable.Last(_Source); }
		public static T[] ToArray<T>(this IEnumerable<T> _Source) { return Enumerable.ToArray(_Source); }
		public static List<T> ToList<T>(this IEnumerable<T> _Source) { return Enumerable.ToList(_Source); }
	}
}
