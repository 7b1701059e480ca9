/*
 * Renders an Image through its own material built from the MaskShader shader. The material gets a
 * mask texture, the ratio of mask size to sprite size, a flip flag, and repeat and offset values.
 * Awake builds the material, SetMask swaps the texture afterwards, Update sends repeat and offset
 * again each frame, and OnDestroy destroys the material.
 */
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

public class ShapeMask : BaseBehaviour
{
    [SerializeField]
	private float m_repeat = 3.0f;
    [SerializeField]
    private Texture m_mask;
    [SerializeField]
    private float m_offsetY = 0.0f; // tweak if shape does not fit inside bucket
    private Image m_image;

    public void SetMask(Texture mask)
    {
        m_mask = mask;

        // After Awake the material already holds the old mask: it takes the new one and its factors.
        if (m_image != null)
        {
            m_image.material.SetTexture("_Mask", m_mask);
            m_image.material.SetFloat("_FactorX", m_mask.width / m_image.sprite.rect.width);
            m_image.material.SetFloat("_FactorY", m_mask.height / m_image.sprite.rect.height);
        }
    }

    protected override void Awake()
    {
		base.Awake();

        m_image = GetComponent<Image>();
        Shader currentShader = Shader.Find("MaskShader");
        m_image.material = new Material(currentShader);
        Material currentMaterial = m_image.material;
		currentMaterial.enableInstancing = true;
		
        float width = m_image.sprite.rect.width;
        float height = m_image.sprite.rect.height;

        RectTransform currentTransform = (RectTransform)transform;
        // The factors compare mask pixels to sprite rect pixels: a 512-wide mask over a 256-wide
        // sprite gives _FactorX 2. A negative x scale sets _FlipX to 1.
        float factorX = m_mask.width / width;
        float factorY = m_mask.height / height;

        currentMaterial.SetTexture("_Mask", m_mask);
        currentMaterial.SetFloat("_FactorX", factorX);
        currentMaterial.SetFloat("_FactorY", factorY);
        currentMaterial.SetFloat("_FlipX", transform.localScale.x < 0 ? 1 : 0);
        currentMaterial.SetFloat("_Repeat", m_repeat);
        currentMaterial.SetFloat("_OffsetY", m_offsetY);
    }

    protected override void Update()
    {
		base.Update();

        // Sending these every frame lets inspector edits to repeat and offset show while the game
        // runs.
        m_image.material.SetFloat("_Repeat", m_repeat);
        m_image.material.SetFloat("_OffsetY", m_offsetY);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The material made in Awake belongs to this mask alone.
        Destroy(m_image.material);
    }
}
