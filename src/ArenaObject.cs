/*
 * Marks a placeable arena block with a shape type and works out which prefab should represent it.
 * In normal play, GetPrefab matches m_shapeType against the blocks of the equipped block theme. In
 * AR it returns this object itself, and in the editor it returns the stored m_prefab. SetPrefab
 * keeps m_prefab and m_shapeType in step.
 */
using Core.Utils;
using UnityEngine;

[SelectionBase]
public class ArenaObject : BaseBehaviour
{
    private const string BLOCK_CATEGORY = "blocks";
    /// <summary>
    /// Unity stores serialized enum fields by their integer value, so inserting or reordering
    /// entries changes which shape existing data refers to. NUM comes last and so equals the number
    /// of shapes, 40.
    /// </summary>
    public enum ShapeDefines
    {
        SHAPE_CIRCLE_BIG,
        SHAPE_CIRCLE_SMALL,
        SHAPE_CIRCLE_TINY,

        SHAPE_L_3_2,
        SHAPE_L_3_2_INVERT,
        SHAPE_L_4_2,
        SHAPE_L_4_2_INVERT,
        SHAPE_L_BIG_LEFT,
        SHAPE_L_BIG_RIGHT,

        SHAPE_LINE_2,
        SHAPE_LINE_3,
        SHAPE_LINE_4,
        SHAPE_LINE_5,
        SHAPE_LINE_6,
        SHAPE_LINE_6_PINNED,
        SHAPE_LINE_7,
        SHAPE_LINE_8,
        SHAPE_LINE_8_PINNED,

        SHAPE_L_SMALL_LEFT,
        SHAPE_L_SMALL_RIGHT,

        SHAPE_RECT_6_2,
        SHAPE_RECT_6_3,

        SHAPE_S_LEFT,

        SHAPE_SQUARE_BIG,
        SHAPE_SQUARE_MEDIUM,
        SHAPE_SQUARE_SMALL,

        SHAPE_S_RIGHT,

        SHAPE_T_LEFT,

        SHAPE_TRIANGLE_BIG,
        SHAPE_TRIANGLE_SMALL,
        SHAPE_TRIANGLE_TINY,

        SHAPE_T_RIGHT,

        RIGHT_SHAPE_U,
        SHAPE_U_LONG,

        MOVING_KNUB,

        SHAPE_BOMB_TRIANGLE_SMALL,
        SHAPE_BOMB_SQUARE_MEDIUM,
        SHAPE_BOMB_CIRCLE_BIG,
        SHAPE_BOMB_CIRCLE_SMALL,
        SHAPE_BOMB_TRIANGLE_BIG,

        NUM
    }

    [SerializeField]
    private ArenaObject m_prefab;
    [SerializeField]
    protected ShapeDefines m_shapeType;
    protected EndlessBlock m_block;

    public ShapeDefines GetShapeType()
    {
        return m_shapeType;
    }

    /// <summary>
    /// isEditor takes precedence over isAR. In normal play this returns null when no block theme is
    /// equipped or when none of its blocks has a matching shape type. Each theme block is tested
    /// through its Shape component, or through MovingKnub when it has no Shape, and the first match
    /// wins.
    /// </summary>
    public ArenaObject GetPrefab(bool isAR, bool isEditor = false)
    {
        if (!isEditor)
        {
            if (!isAR)
            {
                //Paint block View
                var item = (DravoviaInventoryItemBlocks)MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory(BLOCK_CATEGORY);

                if (item)
                {
                    for (int i = 0; i < item.blockList.Length; i++)
                    {
                        var block = item.blockList[i];
                        Shape shape = block.GetComponent<Shape>();
                        if (shape)
                        {
                            ShapeDefines shapeType = shape.GetShapeType();
                            if (m_shapeType == shapeType)
                            {
                                ArenaObject prefab = block.GetComponent<ArenaObject>();
                                return prefab;
                            }
                        }
                        else
                        {
                            MovingKnub knub = block.GetComponent<MovingKnub>();
                            ShapeDefines shapeType = knub.GetShapeType();
                            if (m_shapeType == shapeType)
                            {
                                ArenaObject prefab = block.GetComponent<ArenaObject>();
                                return prefab;
                            }
                        }

                    }
                }
            }
            else
            {
                //AR item doesn't care about Inven Theme material provider
                ArenaObject prefab = gameObject.GetComponent<ArenaObject>();
                return prefab;
            }

            return null;
        }
        else
        {
            //Paint block Editor
            return m_prefab;
        }
    }

    /// <summary>
    /// Copying the shape type keeps GetPrefab's theme lookup in step with the chosen prefab, so
    /// prefab must not be null.
    /// </summary>
    public void SetPrefab(ArenaObject prefab)
    {
        m_prefab = prefab;
        m_shapeType = prefab.GetShapeType();
    }

    public void SetBlock(EndlessBlock block)
    {
        m_block = block;
    }
}
