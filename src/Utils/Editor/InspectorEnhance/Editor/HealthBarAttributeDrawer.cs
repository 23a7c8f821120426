/*
 * Draws the two-dimensional bool grid of an AreaData value in the inspector as 35-pixel cells,
 * rotated 45 degrees and flattened into a diamond, and edits it with the mouse. Each cell's fill
 * shows whether it is set and whether it is the anchor, an inner square marks preEffectPos, and a
 * positive delay is printed as a number. Clicks and drags change data, delay or preEffectPos,
 * depending on the mouse button and on the static edit mode and delay held by KongfuAreaData.
 */
using System;
using GamePlugins.InspectorEnhance.Editor;
using GamePlugins.Utilities.Editor;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;
using SolriDor;

public class HealthBarAttributeDrawer : InspectorEnhanceAttributeDrawer<KungfuAreaAttribute, AreaData>
{
    protected override void DrawPropertyLayout(GUIContent label)
    {
        // data is read as [x, y], so dimension 0 is the column count and dimension 1 the row
        // count. A grid that is empty in either direction returns before any space is reserved.
        int width = ValueEntry.SmartValue.data.GetLength(0);
        int height = ValueEntry.SmartValue.data.GetLength(1);
        if (width<=0) return ;
        if (height <= 0) return;
        // The matrix is pushed only outside layout events, and the pop at the end checks the same
        // condition, so every push gets one pop. Points are shifted so the center sits at the
        // origin, rotated 45 degrees, squashed to half height, then shifted back. The center comes
        // from Property.LastDrawnValueRect, which is read before this call reserves its own rect.
        if (Event.current.rawType != EventType.Layout)
        {
            Vector3 center = Property.LastDrawnValueRect.position + new Vector2(Property.LastDrawnValueRect.width, Property.LastDrawnValueRect.height) * 0.5f;
            Matrix4x4 m = Matrix4x4.TRS(center,Quaternion.identity,Vector3.one*0.5f+Vector3.right*0.5f)
                          * Matrix4x4.TRS(Vector3.zero,Quaternion.AngleAxis(45,Vector3.forward),Vector3.one)
                          *Matrix4x4.TRS(-center,Quaternion.identity,Vector3.one)
                          *GUI.matrix;
            GUIHelper.PushMatrix(m);
        }

        // The reserved space depends only on width: a width of 4 gives a 140-pixel grid area
        // inside a 175-pixel-tall control rect.
        int gridSize = width* 35;
        var all = EditorGUILayout.GetControlRect(true, gridSize +35);
        var r = all.AlignCenter(gridSize);
        
       
        
        // Cells are visited row by row: with width 3, i = 4 gives x = 1, y = 1.
        for (int i = 0; i < width*height; i++)
        {
            
            var cell = r.SplitGrid(35,35, i);
            // The border is one pixel larger than the cell, so neighbouring borders overlap. The
            // fills below start 2 pixels in, which keeps the top and left border lines visible.
            var border = cell.SetWidth(cell.width + 1).SetHeight(cell.height + 1);
            GamePluginsEditorGUI.DrawBorders(border, 1);
            
            int x = i % width;
            int y = i/width;
            bool flag = ValueEntry.SmartValue.data[x, y];
            // The anchor cell is yellow when set and blue when not; every other cell is red when
            // set and grey when not.
            if (x==ValueEntry.SmartValue.anchorX&&y==ValueEntry.SmartValue.anchorY)
            {
                if (flag)
                {
                    GamePluginsEditorGUI.DrawSolidRect(new Rect(cell.x+2,cell.y+2,cell.width-2,cell.height-2),new Color(1,1,0.3f,1));
                }
                else
                {
                    GamePluginsEditorGUI.DrawSolidRect(new Rect(cell.x+2,cell.y+2,cell.width-2,cell.height-2),new Color(0.3f,0.3f,1,1));
                }
             
            }
            else if (flag)
            {
                GamePluginsEditorGUI.DrawSolidRect(new Rect(cell.x+2,cell.y+2,cell.width-2,cell.height-2),new Color(1,0.3f,0.3f,1));
                    
            }
            else
            {
                GamePluginsEditorGUI.DrawSolidRect(new Rect(cell.x+2,cell.y+2,cell.width-2,cell.height-2),new Color(0.3f,0.3f,0.3f,1));
                
            }

            if (x==ValueEntry.SmartValue.preEffectPos.x&&y==ValueEntry.SmartValue.preEffectPos.y)
            {
                // A magenta square, half the cell's size and centered in it, marks preEffectPos.
                GamePluginsEditorGUI.DrawSolidRect(new Rect(cell.x+cell.width/4,cell.y+cell.height/4,cell.width/2,cell.height/2),new Color(0.8f,0,0.8f,1));
            }

            GUIStyle s = new GUIStyle();
            s.alignment = TextAnchor.MiddleCenter;
            s.fontSize = 16;
                    // delay is created on demand with the same dimensions as data, so the lookup
                    // below has an array to read. Only values above zero get a label.
                    if (ValueEntry.SmartValue.delay==null)
                    {
                        ValueEntry.SmartValue.delay = new int[ValueEntry.SmartValue.data.GetLength(0),ValueEntry.SmartValue.data.GetLength(1)];
                    }
            if (ValueEntry.SmartValue.delay[x,y]>0)
                    {
                        GUI.Label(cell,ValueEntry.SmartValue.delay[x,y].ToString(),s);
                    }


           

            if (cell.Contains(Event.current.mousePosition))
            {
                // Button 0 is the left mouse button, 1 the right and 2 the middle. Drag events are
                // handled as well as presses, so sweeping across cells paints each one.
                if ((Event.current.type==EventType.MouseDrag || Event.current.type==EventType.MouseDown) &&Event.current.button==0)
                {
                    if (KongfuAreaData.editMode == KongfuAreaData.KungfuAreaEditMode.首次必选)
                    {
                            ValueEntry.SmartValue.data[x, y] = true;
                       
                    }
                    else
                    {
                        // The stored delay is limited to 0..999: 1500 becomes 999 and -5 becomes
                        // 0.
                        ValueEntry.SmartValue.delay[x, y] = Mathf.Clamp(KongfuAreaData.delay, 0, 999);
                    }
                   
                        

                }else if ((Event.current.type==EventType.MouseDrag || Event.current.type==EventType.MouseDown) &&Event.current.button==1)
                {
                    // The right button has no effect outside this edit mode.
                    if (KongfuAreaData.editMode == KongfuAreaData.KungfuAreaEditMode.首次必选)
                    {
                     ValueEntry.SmartValue.preEffectPos = new Vector2Int(x, y);
                       
                    }
                   

                }else if ((Event.current.type==EventType.MouseDrag || Event.current.type==EventType.MouseDown) &&Event.current.button==2)
                {
                    if (KongfuAreaData.editMode == KongfuAreaData.KungfuAreaEditMode.首次必选)
                    {
                      ValueEntry.SmartValue.data[x, y] = false;
                      // When the cleared cell held preEffectPos, the position moves to
                      // (int.MinValue, int.MinValue). No cell has that position, so the marker
                      // disappears.
                      if (ValueEntry.SmartValue.preEffectPos.x==x && ValueEntry.SmartValue.preEffectPos.y==y)
                      {
                        ValueEntry.SmartValue.preEffectPos = Vector2Int.one*int.MinValue;
                    }
                       
                    }
                    else
                    {
                        // Setting the delay to 0 also hides its label, since only positive values
                        // are drawn.
                        ValueEntry.SmartValue.delay[x, y] = 0;
                    }
                }
            }
        }
        if (Event.current.rawType != EventType.Layout)
        {
            GUIHelper.PopMatrix();
        }
        // A repaint is requested on every call so the grid keeps up with mouse edits.
        GUIHelper.RequestRepaint();
    }
}
