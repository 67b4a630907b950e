// Stand-in for Vectrosity's VectorLine (Starscene Software): holds the line's values and draws nothing; only the members Norlavia calls.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public class VectorLine
	{
		public VectorLine(string name, List<Vector3> points, Texture texture, float width)
		{
			points3 = points;
		}

		public List<Vector3> points3 { get; private set; }
		public Color color { get; set; }
		public float textureScale { get; set; }

		public void Draw()
		{
		}

		public static void Destroy(ref VectorLine line)
		{
			line = null;
		}
	}
}
