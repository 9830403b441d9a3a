/*
 * Picks one element uniformly; an empty list makes the index throw.
 */
using System.Collections.Generic;
using Random = UnityEngine.Random;

namespace Boids
{
	public static class ListExtensions
	{
		public static T RandomObject<T>(this List<T> list)
		{
			return list[Random.Range(0, list.Count)];
		}
	}
}
