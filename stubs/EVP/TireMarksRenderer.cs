// Stand-in for the EVP (Edy's Vehicle Physics) plug-in's tire marks renderer: it keeps the
// marks in a bounded ring buffer with their strip edges, but draws no mesh.
using UnityEngine;

namespace EVP
{
	public class TireMarksRenderer : MonoBehaviour
	{
		public int maxMarks = 1024;

		// The ring buffer; markCount is how many slots hold a mark, nextIndex the slot written next
		public MarkPoint[] marks;
		public int markCount = 0;
		public int nextIndex = 0;

		/// <summary>
		/// Adds a mark and returns its index. LastIndex -1 starts a new strip; otherwise the
		/// edges lie Width apart across the direction from mark LastIndex to Pos.
		/// </summary>
		public int AddMark(Vector3 Pos, Vector3 Normal, float Intensity, float Slip, float Width, int LastIndex)
		{
			if (marks == null)
			{
				marks = new MarkPoint[maxMarks];
			}

			int Index = nextIndex;
			MarkPoint Mark = new MarkPoint();
			Mark.pos = Pos;
			Mark.normal = Normal;
			Mark.intensity = Intensity;
			Mark.lastIndex = LastIndex;
			Mark.posl = Pos;
			Mark.posr = Pos;

			// Edges across the strip direction; the strip's first mark gets them from the second
			MarkPoint Last = (LastIndex >= 0) ? marks[LastIndex] : null;
			if (Last != null)
			{
				Vector3 Side = Vector3.Cross(Pos - Last.pos, Normal).normalized * (Width * 0.5f);
				if (Side == Vector3.zero)
					Side = (Last.posl - Last.pos);
				Mark.posl = Pos + Side;
				Mark.posr = Pos - Side;
				if (Last.lastIndex < 0)
				{
					Last.posl = Last.pos + Side;
					Last.posr = Last.pos - Side;
				}
			}

			marks[Index] = Mark;
			nextIndex = (nextIndex + 1) % maxMarks;
			markCount = Mathf.Min(markCount + 1, maxMarks);
			return Index;
		}
	}
}
