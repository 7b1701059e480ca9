/*
 * Turns a layout of placeholder arena objects into live ones and tracks the shapes that make up
 * one block of the endless arena. Awake swaps each child that has a prefab for a fresh instance of
 * it and links each new object back to this block with SetBlock. Shapes and their Rigidbody2D are
 * kept in two parallel lists. Shapes report their own removal through ShapeDestoryed, and the
 * block unregisters from its arena and destroys itself once no shape is left. PopAllBlocks taps
 * every remaining shape, spread over several frames.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

public class EndlessBlock : BaseBehaviour
{
    [SerializeField]
    private int m_difficulty;

    private EndlessArena m_endlessArena;
    private float m_height;
    private List<Rigidbody2D> m_bodies;
    private List<Shape> m_shapes;

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();

        ArenaObject[] children = GetComponentsInChildren<ArenaObject>();
        m_shapes = new List<Shape>();
        m_bodies = new List<Rigidbody2D>();

        for (int i = 0; i < children.Length; i++)
        {
            ArenaObject prefab = children[i].GetPrefab(false, false);
            if (prefab != null)
            {
                var siblingIndex = children[i].transform.GetSiblingIndex();

                // The copy keeps the placeholder's sibling index, position and rotation, so
                // hierarchy order and placement match the layout.
                ArenaObject newObject = Instantiate(prefab, transform, false);
                newObject.transform.SetSiblingIndex(siblingIndex);
                newObject.transform.position = children[i].transform.position;
                newObject.transform.rotation = children[i].transform.rotation;
                // The placeholder is removed at once, after its index and transform have been
                // copied.
                DestroyImmediate(children[i].gameObject);

                // Only Shape instances are tracked, but every new object is still linked to this
                // block below.
                if (newObject as Shape != null)
                {
                    m_shapes.Add(newObject as Shape);
                    m_bodies.Add(newObject.GetComponent<Rigidbody2D>());
                }
                newObject.SetBlock(this);
            }
        }

        RectTransform rect = (RectTransform)transform;
        // The height comes from the RectTransform's sizeDelta. The cast throws if the block's
        // transform is not a RectTransform.
        m_height = rect.sizeDelta.y;
    }

    public void RemoveMovingKnub()
    {
        MovingKnub[] knubs = GetComponentsInChildren<MovingKnub>();
        foreach (MovingKnub knub in knubs)
        {
            knub.gameObject.SetActive(false);
        }
    }

    public int GetDifficulty()
    {
        return m_difficulty;
    }

    public float GetHeight()
    {
        return m_height;
    }

    public void SetEndlessArena(EndlessArena endlessArena)
    {
        m_endlessArena = endlessArena;
    }

    public void ShapeDestoryed(Shape shape)
    {
        Rigidbody2D body = shape.GetComponent<Rigidbody2D>();
        m_shapes.Remove(shape);
        m_bodies.Remove(body);
        // When the last tracked shape goes, the arena is told before the block's GameObject is
        // destroyed.
        if (m_shapes.Count == 0)
        {
            if (m_endlessArena != null)
            {
                m_endlessArena.RemoveBlock(this);
            }

            Destroy(gameObject);
        }
    }

    public IEnumerator PopAllBlocks()
    {
        // Walks from the last shape down and yields a frame after each even index. With 5 shapes
        // it taps 4 and yields, taps 3 and 2 and yields, then taps 1 and 0 and yields.
        for (int i = m_shapes.Count - 1; i >= 0; i--)
        {
            m_shapes[i].Tapped(false);

            if (i % 2 == 0)
            {
                yield return null;
            }
        }
    }
}
