/*
 * Captures what the canvas shows inside a UI element, as a texture of the element's size, for
 * sharing.
 */
using System;
using UnityEngine;

namespace UI
{
    public static class SnapShot
    {
        public static void TakeCanvasSnapshot(RectTransform area, Action<Texture2D> captured)
        {
            Rect rect = area.rect;
            Vector3 position = area.position;
            Texture2D texture = new Texture2D((int)rect.width, (int)rect.height);
            texture.ReadPixels(new Rect(position.x + rect.x, position.y + rect.y, rect.width, rect.height), 0, 0);
            texture.Apply();
            captured(texture);
        }
    }
}
