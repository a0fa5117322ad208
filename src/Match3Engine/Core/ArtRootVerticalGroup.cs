/*
 * Applies sorting settings to an Inspector-assigned list of renderers so they stack as one
 * vertical group; the layer and order methods throw if Awake found no renderers.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System;


namespace Match3Engine.Core
{
	public class ArtRootVerticalGroup : ArtRootComponent
	{
		[SerializeField]
        private Renderer[] renderers;

		bool _initialized;

        public override Renderer[] GetRenders()
        {
			return renderers;
        }

        protected virtual void Awake()
		{
			// Computed only here, so layer and order calls made before Awake runs also throw.
			_initialized = renderers != null && 0 < renderers.Length;
		}

		public override string GetLayer()
		{
			if (_initialized)
				return renderers[0].sortingLayerName;
			else
				throw new Exception(string.Format("{0} Fail! Please check log exception!", gameObject.name));
		}

		public override void SetLayer(string layer)
		{
			if (_initialized)
			{
				for (int i = 0; i < renderers.Length; i++)
				{
					renderers[i].sortingLayerName = layer;
				}
			}
			else
				throw new Exception(string.Format("{0} Fail! Please check log exception!", gameObject.name));
		}

		/// <summary>
		/// Returns the last renderer's order, which SetOrderLayer sets to the lowest value, so it
		/// reads back the value last passed in.
		/// </summary>
		public override int GetOrderLayer()
		{
			if (_initialized)
				return renderers[renderers.Length - 1].sortingOrder;
			else
				throw new Exception(string.Format("{0} Fail! Please check log exception!", gameObject.name));
		}

		/// <summary>
		/// Walks from the last renderer to the first, raising the order by one each step. Example:
		/// three renderers and layer 10 give [2]=10, [1]=11, [0]=12, so the first renderer draws on
		/// top.
		/// </summary>
		public override void SetOrderLayer(int layer)
		{
			if (_initialized)
			{
				int index = renderers.Length - 1;
				int currentLayer = layer;
				while(0 <= index)
				{
					renderers[index].sortingOrder = currentLayer;
					index--;
					currentLayer++;
				}
			}
			else
				throw new Exception(string.Format("{0} Fail! Please check log exception!", gameObject.name));
        }

        public void SetFirstRenderer(Sprite sprite)
        {
             renderers[0].GetComponent<SpriteRenderer>().sprite = sprite;
        }
    }
}
