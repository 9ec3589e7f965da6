/*
 * Checks the generated piece sets against their definition. Each set must have its known count,
 * and every piece must lie within its size, be joined face to face and have no repeated cell. No
 * two pieces may be the same shape under turns and mirror images. Shapes gives each piece's 384
 * oriented forms as strings, so two pieces of the same shape share a string. A second test starts
 * games on every set and field and checks that the drawn pieces fit.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;

namespace t4.Tests
{
	[TestFixture]
	public class SetsTests
	{
		/// <summary>
		/// The piece's cells under each of the 384 turns and mirror images, moved to the origin,
		/// sorted and written out.
		/// </summary>
		static IEnumerable<string> Shapes(byte[] fig)
		{
			int m = (fig.Length - 1) / 4;
			// 384 = 24 orders of the axes × 16 sign choices; g % 24 picks the order and g / 24 the
			// signs.
			for (int g = 0; g < 384; g++)
			{
				int[] ax = {0, 1, 2, 3};
				// r is read as digits of base 4, 3 and 2, each picking the axis swapped into
				// position i. For example, r = 5 swaps 3 with 1, then 2 with 1, then 1 with 0,
				// giving {2, 0, 3, 1}.
				for (int i = 3, r = g % 24; i > 0; r /= i + 1, i--)
				{
					int t = ax[i];
					ax[i] = ax[r % (i + 1)];
					ax[r % (i + 1)] = t;
				}
				int[,] c = new int[m, 4];
				for (int a = 0; a < 4; a++)
				{
					int min = int.MaxValue;
					for (int k = 0; k < m; k++)
					{
						int v = fig[1 + 4 * k + ax[a]];
						// Mirroring negates. Subtracting each axis's minimum then moves the piece
						// back to 0, so its position does not change the string.
						c[k, a] = (g / 24 >> a & 1) == 0 ? v : -v;
						min = Math.Min(min, c[k, a]);
					}
					for (int k = 0; k < m; k++)
						c[k, a] -= min;
				}
				List<string> cells = new List<string>();
				for (int k = 0; k < m; k++)
					cells.Add(string.Format("{0} {1} {2} {3}", c[k, 0], c[k, 1], c[k, 2], c[k, 3]));
				// Sorted so that the string depends on the cells and not on their order.
				cells.Sort(string.CompareOrdinal);
				yield return string.Join(";", cells);
			}
		}

		[Test]
		public void EachSetHoldsEveryShapeOfItsSizeOnceAndWellFormed()
		{
			byte[][][] sets = {Sets.Set4, Sets.Set5, Sets.Set6, Sets.Set7, Sets.SetMix};
			// 1199 = 7 + 26 + 147 + 1019, since the mix is sets 4 to 7 together.
			int[] counts = {7, 26, 147, 1019, 1199};
			for (int s = 0; s < sets.Length; s++)
			{
				Assert.AreEqual(counts[s], sets[s].Length);
				Dictionary<string, int> seen = new Dictionary<string, int>();
				for (int p = 0; p < sets[s].Length; p++)
				{
					byte[] fig = sets[s][p];
					int m = (fig.Length - 1) / 4, b = fig[0];
					Assert.AreEqual(1, fig.Length % 4);
					// Index 4 is the mix, whose pieces have 4 to 7 cells; every other index s
					// holds pieces of s + 4 cells.
					Assert.That(s == 4 ? m >= 4 && m <= 7 : m == s + 4);

					// Inside 0..b-1, touching 0 on every axis and b-1 on one.
					int[] min = {b, b, b, b};
					int max = 0;
					for (int i = 1; i < fig.Length; i++)
					{
						min[(i - 1) % 4] = Math.Min(min[(i - 1) % 4], fig[i]);
						max = Math.Max(max, fig[i]);
					}
					CollectionAssert.AreEqual(new int[4], min);
					Assert.AreEqual(b - 1, max);

					// Joined face to face: every cell is reached from the first one step at a time;
					// a cell that stands twice would be reached at distance 0.
					List<int> reached = new List<int> {0};
					// reached grows while it is walked, a breadth-first search. d counts unit
					// steps between two cells, so it is 1 for face neighbours.
					for (int r = 0; r < reached.Count; r++)
						for (int k = 0; k < m; k++)
						{
							int d = 0;
							for (int a = 1; a <= 4; a++)
								d += Math.Abs(fig[4 * reached[r] + a] - fig[4 * k + a]);
							Assert.That(d > 0 || k == reached[r]);
							if (d == 1 && !reached.Contains(k))
								reached.Add(k);
						}
					Assert.AreEqual(m, reached.Count);

					foreach (string shape in Shapes(fig))
					{
						int q;
						// A piece meets its own strings again under its symmetries, so only a
						// string owned by another piece fails.
						if (seen.TryGetValue(shape, out q))
							Assert.AreEqual(p, q, "the same shape");
						else
							seen.Add(shape, p);
					}
				}
			}
		}

		[Test]
		public void NewGameOnEachSetAndFieldDrawsPiecesOfThatSetThatFit()
		{
			string[] sets = {"4", "5", "6", "7", "Mix"};
			foreach (string field in new string[] {"3x3x3", "4x3x3", "4x4x3", "4x4x4", "5x5x5"})
				for (int s = 0; s < sets.Length; s++)
				{
					T4 game = new T4(sets[s], field);
					// A piece's size b must not exceed the smallest of the field's first three
					// sides.
					int fit = Math.Min(Math.Min(game.Size[0], game.Size[1]), game.Size[2]);
					foreach (int[] fig in new int[][] {game.Fig, game.Next})
					{
						int m = (fig.Length - 1) / 4;
						Assert.That(s == 4 ? m >= 4 && m <= 7 : m == s + 4, sets[s]);
						Assert.LessOrEqual(fig[0], fit, field);
					}
				}
		}
	}
}
