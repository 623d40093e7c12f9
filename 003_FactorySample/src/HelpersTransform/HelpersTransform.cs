/*
 * Walks a Transform hierarchy depth-first, calling a visitor on each node before its children; the
 * visitors shown either enable or disable every Renderer on a node or set its GameObject layer.
 */
using UnityEngine;
using System.Linq;

namespace HelpersTransform
{
	public static class HelpersTransform
	{
		public interface ITransformVisitor
		{
			void Visit(Transform transform);
		}

		public static void ParseTree(ITransformVisitor visitor, Transform root, Transform[] exclude = null)
		{
			visitor.Visit(root);

			foreach(Transform transform in root.transform)
			{
				// An excluded child is skipped with its whole subtree, but the root itself is
				// visited even if listed.
				if(exclude != null && exclude.Contains(transform))
					continue;

				ParseTree(visitor, transform, exclude);
			}
		}
	
		public class RendererVisibilitySetter : ITransformVisitor
		{
			public bool visible = true;
		
			public RendererVisibilitySetter(bool visible)
			{
				this.visible = visible;
			}
			
			public void Visit(Transform transform)
			{
				// Only this node's renderers are read here; children are reached through
				// ParseTree.
				Renderer[] renderers = transform.GetComponents<Renderer>();
				foreach(Renderer renderer in renderers)
				{
					renderer.enabled = visible;
				}
			}
		}
		
		public class GameObjectLayerSetter : ITransformVisitor
		{
			public int layer;
		
			public GameObjectLayerSetter(int layer)
			{
				this.layer = layer;
			}
			
			public void Visit(Transform transform)
			{
				transform.gameObject.layer = layer;
			}
		}
	}
}
