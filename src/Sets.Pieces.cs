using System;
using System.Collections.Generic;

namespace t4
{
	/// <summary>
	/// Sets: the piece sets, built once when Sets is first used. Set n holds every shape of n
	/// cubes joined face to face in four dimensions, one piece per shape, where a turn or a mirror
	/// image gives the same shape. A piece is {b, x,y,z,w, x,y,z,w, ...}, b the smallest size that
	/// holds it.
	/// </summary>
	public partial class Sets
	{
		public static readonly byte[][] Set4, Set5, Set6, Set7, SetMix;

		static Sets()
		{
			List<byte[]>[] sets = new List<byte[]>[8];
			sets[1] = new List<byte[]>();
			sets[1].Add(new byte[] {1, 0, 0, 0, 0});
			List<byte[]> mix = new List<byte[]>();
			for (int n = 2; n <= 7; n++)
			{
				sets[n] = new List<byte[]>();
				HashSet<string> known = new HashSet<string>();
				// Each piece of n-1 cells grows by one cell beside one of its cells, one step
				// either way along one axis; element i is that cell's coordinate on that axis.
				foreach (byte[] fig in sets[n - 1])
					for (int i = 1; i < fig.Length; i++)
						for (int d = -1; d <= 1; d += 2)
						{
							int[] c = new int[fig.Length + 4];
							Array.Copy(fig, c, fig.Length);
							for (int a = 0; a < 4; a++)
								c[fig.Length + a] = fig[i - (i - 1) % 4 + a];
							c[fig.Length + (i - 1) % 4] += d;

							byte[] f = Normal(c);
							if (f != null && known.Add(Convert.ToBase64String(f)))
								sets[n].Add(f);
						}
				if (n >= 4)
					mix.AddRange(sets[n]);
			}
			Set4 = sets[4].ToArray();
			Set5 = sets[5].ToArray();
			Set6 = sets[6].ToArray();
			Set7 = sets[7].ToArray();
			SetMix = mix.ToArray();
		}

		/// <summary>
		/// Returns the piece in the one orientation that all its turns and mirror images share,
		/// or null when two cells coincide.
		/// </summary>
		/// <param name="c">cells from element 1, four coordinates a cell, any of them negative</param>
		private static byte[] Normal(int[] c)
		{
			int n = c.Length / 4;
			int[] best = new int[n], code = new int[n], min = new int[4], size = new int[4];
			for (int t = 0; t < n; t++)
				best[t] = int.MaxValue;
			for (int a = 0; a < 4; a++)
			{
				int max = min[a] = c[1 + a];
				for (int t = 1; t < n; t++)
				{
					min[a] = Math.Min(min[a], c[4 * t + 1 + a]);
					max = Math.Max(max, c[4 * t + 1 + a]);
				}
				size[a] = max - min[a];
			}

			// g takes an axis for each of x, y, z, w, and s a sign for each: those that take
			// each axis once are all the turns and mirror images. Only those whose sizes along
			// x, y, z, w fall are compared, so that a piece comes in flat along w.
			for (int g = 0; g < 256; g++)
			{
				int[] ax = {g & 3, g >> 2 & 3, g >> 4 & 3, g >> 6 & 3};
				if ((1 << ax[0] | 1 << ax[1] | 1 << ax[2] | 1 << ax[3]) != 15
					|| size[ax[0]] < size[ax[1]] || size[ax[1]] < size[ax[2]] || size[ax[2]] < size[ax[3]])
					continue;
				for (int s = 0; s < 16; s++)
				{
					// Each cell becomes one number, three bits an axis, x highest.
					for (int t = 0; t < n; t++)
					{
						code[t] = 0;
						for (int a = 0; a < 4; a++)
						{
							int v = c[4 * t + 1 + ax[a]] - min[ax[a]];
							code[t] = code[t] * 8 + ((s >> a & 1) == 0 ? v : size[ax[a]] - v);
						}
					}
					for (int t = 1; t < n; t++)
						for (int u = t; u > 0 && code[u] < code[u - 1]; u--)
						{
							int v = code[u];
							code[u] = code[u - 1];
							code[u - 1] = v;
						}

					int k = 0;
					while (k < n - 1 && code[k] == best[k])
						k++;
					if (code[k] < best[k])
						Array.Copy(code, best, n);
				}
			}

			for (int t = 0; t < n - 1; t++)
				if (best[t] == best[t + 1])
					return null;
			byte[] fig = new byte[4 * n + 1];
			for (int t = 0; t < 4 * n; t++)
			{
				fig[t + 1] = (byte)((best[t / 4] >> (9 - 3 * (t % 4))) & 7);
				fig[0] = Math.Max(fig[0], (byte)(fig[t + 1] + 1));
			}
			return fig;
		}
	}
}
