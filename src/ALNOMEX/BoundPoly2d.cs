/*
 * Holds a 2D polygon as local vertices plus a list of the indices of its distinct vertices. It
 * tests points against the polygon or draws it after offsetting it by a holder transform's
 * position. Init only stores vertices, while RuntimeInit also attaches the transform that
 * projection needs. GetProjectedVertices rebuilds the index list when needed and feeds both
 * DebugDraw and IsPointInside.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ALNOMEX { 
	[Serializable()]
	public class BoundPoly2d {

		/// <summary>
		/// This field is not serialized, so it stays null until a RuntimeInit call sets it, and z
		/// and projection both read it.
		/// </summary>
		private Transform mHolderTransform;
		[SerializeField]
		private Vector2[] mHullVertices;
		/// <summary>
		/// Holds indices into mHullVertices of the first occurrence of each distinct vertex; every
		/// Init sets it to null until the next projection.
		/// </summary>
		[SerializeField]
		private int[] mReindexer;

        public Vector2[] Vertices { get { return mHullVertices; } }

		/// <summary>
		/// The copy shares the source's arrays rather than cloning them, and it has no holder
		/// transform.
		/// </summary>
		public static BoundPoly2d CopyFrom(BoundPoly2d source) {
			var newInstance = new BoundPoly2d();
			newInstance.mHullVertices = source.mHullVertices;
			newInstance.mReindexer = source.mReindexer;
			return newInstance;
		}

		/// <summary>
		/// Null fields must match pair by pair, then both arrays are compared element by element
		/// with Vector2 ==.
		/// </summary>
		internal bool IsEqualsTo(BoundPoly2d y) {
			if (y == null) {
				return false;
			}
			if ((y.mHullVertices != null && mHullVertices == null)
				||
				(y.mHullVertices == null && mHullVertices != null)
			) {
				return false;
			}
			if ((y.mReindexer != null && mReindexer == null)
				||
				(y.mReindexer == null && mReindexer != null)
			) {
				return false;
			}
			if (mHullVertices != null) {
				var hullVerticesLength = mHullVertices.Length;
				if (y.mHullVertices.Length != hullVerticesLength) {
					return false;
				}
				for (int i = 0; i != hullVerticesLength; ++i) {
					var a = mHullVertices[i];
					var b = y.mHullVertices[i];
					if (a != b) {
						return false;
					}
				}
			}
			if (mReindexer != null) {
				var reindexerLength = mReindexer.Length;
				if (y.mReindexer.Length != reindexerLength) {
					return false;
				}
				for (int i = 0; i != reindexerLength; i++) {
					var a = mReindexer[i];
					var b = y.mReindexer[i];
					if (a != b) {
						return false;
					}
				}
			}
			return true;
		}

		public void Init(Vector3[] vertices) {
            mHullVertices = new Vector2[vertices.Length];
            mReindexer = null;
            for (int i = 0, length = vertices.Length; i < length; i++) {
                mHullVertices[i] = vertices[i];
            }
        }

		public void Init(Vector2[] vertices) {
			var length = vertices.Length;
            mHullVertices = new Vector2[length];
            mReindexer = null;
            Array.Copy(vertices, mHullVertices, length);
		}

		public void RuntimeInit(Transform holderTransform) {
			mHolderTransform = holderTransform;
		}

		public void RuntimeInit(Transform holderTransform, Vector3[] vertices) {
			mHolderTransform = holderTransform;
			mHullVertices = new Vector2[vertices.Length];
			mReindexer = null;
			for (int i = 0, length = vertices.Length; i < length; i++) {
				mHullVertices[i] = vertices[i];
			}
		}

		public void RuntimeInit(Transform holderTransform, Vector2[] vertices) {
			mHolderTransform = holderTransform;
			var length = vertices.Length;
			mHullVertices = new Vector2[length];
			mReindexer = null;
			Array.Copy(vertices, mHullVertices, length);
		}

		public float z {
			get { return mHolderTransform.position.z; }
		}

		/// <summary>
		/// Keeps, in order, the first index of each vertex that is not within float.Epsilon of one
		/// already kept; e.g. (0,0),(1,0),(0,0),(1,1) gives [0,1,3].
		/// </summary>
		private void InitReindexer() {
			var reindexerAsList = new List<int>();
			var unique = new List<Vector2>();
			for (int i = 0; i < mHullVertices.Length; i++) {
				if (unique.FindIndex((v) => {
					return Mathf.Abs(v.x - mHullVertices[i].x) <= float.Epsilon && Mathf.Abs(v.y - mHullVertices[i].y) <= float.Epsilon;
				}) == -1) {
					reindexerAsList.Add(i);
					unique.Add(mHullVertices[i]);
				}
			}
			mReindexer = reindexerAsList.ToArray();
		}

		private Vector2[] GetProjectedVertices() {
			if (mReindexer == null || mReindexer.Length == 0) {
				InitReindexer();
			}

			// A stored index past the end of the vertex array means the list no longer matches the
			// vertices, so the list is rebuilt once.
			int arrayLength = mHullVertices.Length;
			for (int i = 0; i < mReindexer.Length; i++) {
				if (mReindexer[i] >= arrayLength) {
					InitReindexer();
					break;
				}
			}

			var projected = new Vector2[mReindexer.Length];
			for (int i = 0; i < mReindexer.Length; i++) {
				// Only the holder's position offset is applied; its rotation and scale are
				// ignored.
				projected[i] = mHullVertices[mReindexer[i]] + (Vector2)mHolderTransform.position;
			}
			return projected;
		}

		public void DebugDraw(Color col) {
			var projected = GetProjectedVertices();
			for (int i = 0; i < projected.Length; i++) {
				int from = 0;
				int to = 0;
				// Vertex 0 links to the last vertex, which closes the outline, and every other
				// vertex links to its predecessor.
				if (i == 0) {
					from = i;
					to = projected.Length - 1;
				} else {
					from = i;
					to = i - 1;
				}
				var a = new Vector3(projected[from].x, projected[from].y, z);
				var b = new Vector3(projected[to].x, projected[to].y, z);
				UnityEngine.Debug.DrawLine(a, b, col, 0);
			}
		}

		public bool IsPointInside(Vector2 point) {
			bool inside = false;
			var projected = GetProjectedVertices();
			// Even-odd ray test: each edge from j to i that crosses the horizontal line through
			// point flips inside when its crossing x lies right of point; e.g. for the unit square
			// and (0.5,0.5), only edge (1,1)-(1,0) qualifies, crossing at x=1, so the result is
			// true.
			for (int i = 0, j = projected.Length - 1; i < projected.Length; j = i++) {
				// Horizontal edges fail this check, so the division below never has a zero
				// denominator.
				if ((projected[i].y > point.y) != (projected[j].y > point.y)) {
					if (point.x < (projected[j].x - projected[i].x) * (point.y - projected[i].y) / (projected[j].y - projected[i].y) + projected[i].x) {
						inside = !inside;
					}
				}
			}
			return inside;
		}
	}
}
