/*
 * Builds the occupancy mask for a block piece from its shape, mirror flag and quarter-turn count.
 * The mask is a Row by Col grid stored row-major in Datas, with 1 for a filled cell and 0 for an
 * empty one, so cell (r, c) is Datas[r * Col + c]. The line pieces and the Z use only whether
 * rotate is even or odd, and the square pieces ignore rotate. Only the 2x3 corner and the Z read
 * flip. Each call returns a new CubeItemData.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SydaTia.Game
{
    public class CubeItemDataFactory
    {
        /// <summary>
        /// rotate is expected to be 0 to 3. For the line, 2x2 corner, 2x3 corner and Z shapes, any
        /// other value matches no branch and leaves Row, Col and Datas as a new CubeItemData has
        /// them. The 3x3 corner and T treat every value other than 0, 1 and 2 like 3. A CubeType
        /// with no case gets only CubeType set.
        /// </summary>
        public CubeItemData CreatCubeItemData(CubeType t, bool flip, int rotate)
        {
            var itemData = new CubeItemData();
            itemData.CubeType = t;
            switch (t)
            {
                // A single cell looks the same at every rotation and flip, so both are ignored.
                case CubeType._1x1:
                    itemData.Row = 1;
                    itemData.Col = 1;
                    itemData.Datas = new List<int>
                    {
                        1
                    };
                    break;
                case CubeType._1x2:
                    // 横向
                    if (rotate == 0 || rotate == 2)
                    {
                        // An even rotate lays the two cells in one row and an odd rotate in one
                        // column; Datas is the same list either way, because only Row and Col
                        // change.
                        itemData.Row = 1;
                        itemData.Col = 2;
                        itemData.Datas = new List<int>
                        {
                            1,1
                        };
                    }
                    // 纵向
                    else if (rotate == 1 || rotate == 3)
                    {
                        // Odd rotate: the same two filled cells, stacked as two rows of one
                        // column.
                        itemData.Row = 2;
                        itemData.Col = 1;
                        itemData.Datas = new List<int>
                        {
                            1,1
                        };
                    }
                    break;
                // Same even/odd rule as the 1x2 piece, with three cells; for example, rotate 3
                // gives Row 3, Col 1.
                case CubeType._1x3:
                    // 横向
                    if (rotate == 0 || rotate == 2)
                    {
                        itemData.Row = 1;
                        itemData.Col = 3;
                        itemData.Datas = new List<int>
                        {
                            1,1,1
                        };
                    }
                    // 纵向
                    else if (rotate == 1 || rotate == 3)
                    {
                        itemData.Row = 3;
                        itemData.Col = 1;
                        itemData.Datas = new List<int>
                        {
                            1,1,1
                        };
                    }
                    break;
                // Rotate 2 gives Row 1, Col 4, the same as rotate 0, because a straight piece
                // turned halfway is unchanged.
                case CubeType._1x4:
                    // 横向
                    if (rotate == 0 || rotate == 2)
                    {
                        itemData.Row = 1;
                        itemData.Col = 4;
                        itemData.Datas = new List<int>
                        {
                            1,1,1,1
                        };
                    }
                    // 纵向
                    else if (rotate == 1 || rotate == 3)
                    {
                        itemData.Row = 4;
                        itemData.Col = 1;
                        itemData.Datas = new List<int>
                        {
                            1,1,1,1
                        };
                    }
                    break;
                // Longest line piece; at Row 5 or Col 5 it spans the full 5x5 cell grid that
                // CubeItemView builds.
                case CubeType._1x5:
                    // 横向
                    if (rotate == 0 || rotate == 2)
                    {
                        itemData.Row = 1;
                        itemData.Col = 5;
                        itemData.Datas = new List<int>
                        {
                            1,1,1,1,1
                        };
                    }
                    // 纵向
                    else if (rotate == 1 || rotate == 3)
                    {
                        itemData.Row = 5;
                        itemData.Col = 1;
                        itemData.Datas = new List<int>
                        {
                            1,1,1,1,1
                        };
                    }
                    break;
                // Square pieces have every cell filled and no rotate or flip branch.
                case CubeType._2x2:
                    itemData.Row = 2;
                    itemData.Col = 2;
                    itemData.Datas = new List<int>
                    {
                        1,1,1,1
                    };
                    break;
                // Nine filled cells, the largest area of any shape built here.
                case CubeType._3x3:
                    itemData.Row = 3;
                    itemData.Col = 3;
                    itemData.Datas = new List<int>
                    {
                        1,1,1,1,1,1,1,1,1
                    };
                    break;
                // Three filled cells in a 2x2 box, and rotate picks the one empty cell: 0
                // bottom-left, 1 top-left, 2 top-right, 3 bottom-right.
                case CubeType._2_2_corner:
                    // 右下
                    if (rotate == 0)
                    {
                        itemData.Row = 2;
                        itemData.Col = 2;
                        // Read row-major: 1,1 is the top row and 0,1 the bottom row, so Datas[2]
                        // is cell (1, 0), the empty one.
                        itemData.Datas = new List<int>
                        {
                            1,1,0,1
                        };
                    }
                    // 左下
                    else if (rotate == 1)
                    {
                        itemData.Row = 2;
                        itemData.Col = 2;
                        itemData.Datas = new List<int>
                        {
                            0,1,1,1
                        };
                    }
                    // 右上
                    else if (rotate == 2)
                    {
                        itemData.Row = 2;
                        itemData.Col = 2;
                        itemData.Datas = new List<int>
                        {
                            1,0,1,1
                        };
                    }
                    // 左上
                    else if (rotate == 3)
                    {
                        itemData.Row = 2;
                        itemData.Col = 2;
                        itemData.Datas = new List<int>
                        {
                            1,1,1,0
                        };
                    }
                    break;
                // A four-cell L in a 3x2 or 2x3 box: an even rotate gives three rows and two
                // columns, and an odd rotate gives the reverse.
                case CubeType._2_3_corner:
                    // With flip set, each mask mirrors the matching unflipped mask below: left to
                    // right for rotate 0 and 2, top to bottom for rotate 1 and 3.
                    if (flip)
                    {
                        // 右下
                        if (rotate == 0)
                        {
                            itemData.Row = 3;
                            itemData.Col = 2;
                            itemData.Datas = new List<int>
                            {
                                1,1,
                                1,0,
                                1,0
                            };
                        }
                        // 左下
                        else if (rotate == 1)
                        {
                            itemData.Row = 2;
                            itemData.Col = 3;
                            // Example, flipped with rotate 1: Datas[1 * 3 + 2] is 1, so the only
                            // filled cell in the second row is its right end.
                            itemData.Datas = new List<int>
                            {
                                1,1,1,
                                0,0,1
                            };
                        }
                        // 右上
                        else if (rotate == 2)
                        {
                            itemData.Row = 3;
                            itemData.Col = 2;
                            itemData.Datas = new List<int>
                            {
                                0,1,
                                0,1,
                                1,1
                            };
                        }
                        // 左上
                        else if (rotate == 3)
                        {
                            itemData.Row = 2;
                            itemData.Col = 3;
                            itemData.Datas = new List<int>
                            {
                                1,0,0,
                                1,1,1
                            };
                        }
                    }
                    else
                    {
                        // 右下
                        if (rotate == 0)
                        {
                            // Unflipped rotate 0: the full top row plus the right column, four
                            // cells out of six.
                            itemData.Row = 3;
                            itemData.Col = 2;
                            itemData.Datas = new List<int>
                            {
                                1,1,
                                0,1,
                                0,1
                            };
                        }
                        // 左下
                        else if (rotate == 1)
                        {
                            itemData.Row = 2;
                            itemData.Col = 3;
                            itemData.Datas = new List<int>
                            {
                                0,0,1,
                                1,1,1
                            };
                        }
                        // 右上
                        else if (rotate == 2)
                        {
                            // Unflipped rotate 2: the left column plus the cell at (2, 1), the
                            // mirror of the flipped rotate 2 mask.
                            itemData.Row = 3;
                            itemData.Col = 2;
                            itemData.Datas = new List<int>
                            {
                                1,0,
                                1,0,
                                1,1
                            };
                        }
                        // 左上
                        else if (rotate == 3)
                        {
                            itemData.Row = 2;
                            itemData.Col = 3;
                            itemData.Datas = new List<int>
                            {
                                1,1,1,
                                1,0,0
                            };
                        }
                    }
                    break;
                // A five-cell corner in a 3x3 box: a full row and a full column that share one
                // corner cell. The trailing else also catches any rotate outside 0 to 2.
                case CubeType._3_3_corner:
                    // 右下
                    if (rotate == 0)
                    {
                        itemData.Row = 3;
                        itemData.Col = 3;
                        // Rotate 0 fills the top row and the right column, which meet at (0, 2).
                        itemData.Datas = new List<int>
                        {
                            1,1,1,
                            0,0,1,
                            0,0,1
                        };
                    }
                    // 左下
                    else if (rotate == 1)
                    {
                        itemData.Row = 3;
                        itemData.Col = 3;
                        itemData.Datas = new List<int>
                        {
                            0,0,1,
                            0,0,1,
                            1,1,1
                        };
                    }
                    // 右上
                    else if (rotate == 2)
                    {
                        itemData.Row = 3;
                        itemData.Col = 3;
                        // Rotate 2 fills the left column and the bottom row, which meet at (2, 0).
                        itemData.Datas = new List<int>
                        {
                            1,0,0,
                            1,0,0,
                            1,1,1
                        };
                    }
                    // 左上
                    else
                    {
                        itemData.Row = 3;
                        itemData.Col = 3;
                        itemData.Datas = new List<int>
                        {
                            1,1,1,
                            1,0,0,
                            1,0,0
                        };
                    }
                    break;
                // A four-cell S/Z piece: flip swaps the diagonal it runs along, and an even or odd
                // rotate picks a 2x3 or 3x2 box, which gives four distinct masks.
                case CubeType._Z:
                    if (flip)
                    {
                        // 横
                        if (rotate == 0 || rotate == 2)
                        {
                            itemData.Row = 2;
                            itemData.Col = 3;
                            // Flipped horizontal mask: the top row sits one cell to the right of
                            // the bottom row.
                            itemData.Datas = new List<int>
                            {
                                0,1,1,
                                1,1,0
                            };
                        }
                        // 纵
                        else if (rotate == 1 || rotate == 3)
                        {
                            itemData.Row = 3;
                            itemData.Col = 2;
                            itemData.Datas = new List<int>
                            {
                                1,0,
                                1,1,
                                0,1
                            };
                        }
                    }
                    else
                    {
                        // 横
                        if (rotate == 0 || rotate == 2)
                        {
                            itemData.Row = 2;
                            itemData.Col = 3;
                            // Unflipped horizontal mask: the top row fills columns 0 and 1, and
                            // the bottom row fills columns 1 and 2.
                            itemData.Datas = new List<int>
                            {
                                1,1,0,
                                0,1,1
                            };
                        }
                        // 纵
                        else if (rotate == 1 || rotate == 3)
                        {
                            itemData.Row = 3;
                            itemData.Col = 2;
                            // Unflipped vertical mask: cells (0, 1), (1, 0), (1, 1) and (2, 0).
                            itemData.Datas = new List<int>
                            {
                                0,1,
                                1,1,
                                1,0
                            };
                        }
                    }
                    break;
                // A four-cell T: a full row or column of three, plus one cell at the middle of the
                // opposite side. flip is ignored, and the last else covers rotate 3 and any other
                // value.
                case CubeType._T:
                    // 顶部向上
                    if (rotate == 0)
                    {
                        itemData.Row = 2;
                        itemData.Col = 3;
                        // Rotate 0: Datas[4], cell (1, 1), is the single cell below the full top
                        // row.
                        itemData.Datas = new List<int>
                        {
                            1,1,1,
                            0,1,0
                        };
                    }
                    // 顶部向右
                    else if (rotate == 1)
                    {
                        itemData.Row = 3;
                        itemData.Col = 2;
                        // Rotate 1: the full right column, with the extra cell at (1, 0).
                        itemData.Datas = new List<int>
                        {
                            0,1,
                            1,1,
                            0,1
                        };
                    }
                    // 顶部向下
                    else if (rotate == 2)
                    {
                        // Rotate 2: the full bottom row, with Datas[1] as the single cell above
                        // it.
                        itemData.Row = 2;
                        itemData.Col = 3;
                        itemData.Datas = new List<int>
                        {
                            0,1,0,
                            1,1,1
                        };
                    }
                    // 顶部向左
                    else
                    {
                        // Rotate 3: the full left column, with the extra cell at (1, 1).
                        itemData.Row = 3;
                        itemData.Col = 2;
                        itemData.Datas = new List<int>
                        {
                            1,0,
                            1,1,
                            1,0
                        };
                    }
                    break;
            }

            return itemData;
        }

    }

}
