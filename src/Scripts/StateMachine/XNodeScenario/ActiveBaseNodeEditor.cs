/*
 * Adds right-click menu entries in the xNode graph editor for ActiveBaseNode nodes, so that two
 * selected nodes can be linked or one node unlinked from all its partners. Links are stored on
 * both sides: linking adds each node to the other's ConnectNodes list. Unlinking removes the node
 * from every partner's list, then clears its own list. Which entry appears depends on how many
 * objects are selected.
 */
using UnityEngine;
using XNode;
using XNodeEditor;
using UnityEditor;
namespace SolriDor.StateMachine
{
    [CustomNodeEditor(typeof(ActiveBaseNode))]
    public class ScenarioNodeEditor : NodeEditor
    {
        public override void AddContextMenuItems(GenericMenu menu)
        {
            // No entries are added unless the active selection is a Node.
            if (!(Selection.activeObject is Node))
            {
                return;
            }

            if (Selection.objects.Length == 1)
            {
                ActiveBaseNode node = Selection.objects[0] as ActiveBaseNode;
                // Unlinking is offered only when the node has at least one link.
                if (node != null && node.ConnectNodes.Count > 0)
                {
                    menu.AddItem(new GUIContent("解除链接"), false, () => DisConnectNode(node));
                }
            }
            else if (Selection.objects.Length == 2)
            {
                ActiveBaseNode nodeA = Selection.objects[0] as ActiveBaseNode;
                ActiveBaseNode nodeB = Selection.objects[1] as ActiveBaseNode;
                if (nodeA == null || nodeB == null)
                {
                    return;
                }

                // Only nodeA's list is checked; if it already holds nodeB, the entry has no
                // action.
                if (!nodeA.ConnectNodes.Contains(nodeB))
                {
                    menu.AddItem(new GUIContent("链接"), false, () =>
                    {
                        // Reads Selection.objects at click time, not the nodes captured when the
                        // menu was built.
                        ConnectNode(Selection.objects);
                    });
                }
                else
                {
                    menu.AddItem(new GUIContent("已链接"), false, null);
                }
            }
        }

        private void ConnectNode(object[] objs)
        {
            ActiveBaseNode nodeA = objs[0] as ActiveBaseNode;
            ActiveBaseNode nodeB = objs[1] as ActiveBaseNode;
            if (!nodeA.ConnectNodes.Contains(nodeB))
                nodeA.ConnectNodes.Add(nodeB);

            if (!nodeB.ConnectNodes.Contains(nodeA))
                nodeB.ConnectNodes.Add(nodeA);
        }

        private void DisConnectNode(ActiveBaseNode node)
        {
            // Removes entries from each partner's list rather than the list being enumerated, so
            // the loop can keep iterating.
            foreach (ActiveBaseNode connectNode in node.ConnectNodes)
            {
                connectNode.ConnectNodes.Remove(node);
            }

            node.ConnectNodes.Clear();
        }
    }
}
