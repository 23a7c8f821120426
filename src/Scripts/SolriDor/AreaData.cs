/*
 * Marker attributes and plain holders for grid shapes. AreaData and ViewData each keep a bool
 * grid, an int grid and an anchor cell. KongfuAreaData keeps its edit mode and delay in static
 * fields, which every reader shares.
 */
using System;
using UnityEngine;

namespace SolriDor
{
    /// <summary>
    /// 武功范围格子, 由HealthBarAttributeDrawer绘制
    /// </summary>
    public class KungfuAreaAttribute : Attribute
    {
    }

    public class AreaData
    {
        public bool[,] data;
        public int anchorX;
        public int anchorY;
        public Vector2Int preEffectPos;
        public int[,] delay;
    }

    /// <summary>
    /// NPC视野格子, 由SizeDrawer绘制
    /// </summary>
    public class NpcViewAttribute : Attribute
    {
    }

    public class ViewData
    {
        public bool[,] _data;
        public int[,] _delay;
        public int anchorX;
        public int anchorY;
    }

    /// <summary>
    /// 格子编辑设置
    /// </summary>
    public class KongfuAreaData
    {
        public static KungfuAreaEditMode editMode;
        public static int delay;

        public enum KungfuAreaEditMode
        {
            首次必选,
            延迟,
        }
    }
}
