/*
 * Drives one cup entry in the frontend cup list. Configure records the cup and its selection
 * state, sets the cell to purchase, equipped or equip-available, toggles the AR root and the name
 * label, and builds a preview copy of the cup. The preview starts kinematic so it stays in place;
 * its ball spawners are set to a fixed count, and the first spawner is kept for GetSpawner.
 * MakeCupFall later hands the preview to physics, so it needs Configure to have created the
 * instance first.
 */
using Core.Localisation;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CupCell : DravoviaBaseBehaviour
{
    [SerializeField] private GameObject m_equipButtonObject;
    [SerializeField] private GameObject m_equippedObject;
    [SerializeField] private GameObject m_lockedObject;
    [SerializeField] private GameObject m_cupRootAR;
    
    [SerializeField] private TextMeshProUGUI m_nameText;
    [SerializeField] private Transform m_instantiatedCupRoot;

    [SerializeField] private Animator m_anim;

    private const int NUM_BALLS_PER_CUP_IN_FRONTEND = 20;

    private bool m_selected;
    private BallSpawner m_spawner;
    private IDelegate m_delegate;
    private Cup m_cupPrefab;
    private GameObject m_cupInstance;

    public interface IDelegate
    {
        void CupPurchased();
    }

    public void Configure(IDelegate myDel, Cup cup, int cupIndex, bool isActive, bool isAR)
    {
        m_cupPrefab = cup;
        m_delegate = myDel;
        // Stores the caller's flag; SetEquipped also sets it to true.
        m_selected = isActive;
        
        bool needsPurchase = NeedsPurchase();
        if (needsPurchase)
        {
            SetPurchaseAvailable();
        }
        else if (isActive)
        {
            SetEquipped();
        }
        else
        {
            SetEquipAvailable();
        }

        if (m_cupRootAR)
        {
            m_cupRootAR.SetActive(isAR);
        }

        CupProductDetails productDetails = cup.GetCupProductDetails();

        if (m_nameText && productDetails)
        {
            // Only cups that are not products get the regular-cup label; product cups keep the
            // label's existing text.
            if(!productDetails.isProduct)
            {               
                 m_nameText.SetText(TextManager.Get("CupProduct.Regular"));
            }           
        }

        CupProductDetails cupProductDetails = m_cupPrefab.GetCupProductDetails();
        // The null check on m_cupInstance makes a repeated Configure reuse the existing preview
        // instead of creating a duplicate.
        if (cupProductDetails != null && m_cupInstance == null)
        {
            m_cupInstance = Instantiate(m_cupPrefab.gameObject, m_instantiatedCupRoot);
            m_cupInstance.transform.localPosition = Vector3.zero;
            Rigidbody2D rb = m_cupInstance.GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                // Kinematic keeps the preview from falling under gravity until MakeCupFall.
                rb.isKinematic = true;
            }

            // Searches the whole preview root, so every spawner nested in the cup gets the
            // frontend ball count.
            BallSpawner[] spawners = m_instantiatedCupRoot.GetComponentsInChildren<BallSpawner>();
            foreach (BallSpawner spawner in spawners)
            {
                spawner.SetNumBalls(NUM_BALLS_PER_CUP_IN_FRONTEND); 
            }

            if (spawners.Length >= 1)
            {
                m_spawner = spawners[0];
            }
        }
    }

    private bool NeedsPurchase()
    {
        if (m_cupPrefab.GetProduct() >= 0)
        {
        }
        return false;
    }

    public void MakeCupFall()
    {
        Rigidbody2D rb = m_cupInstance.GetComponent<Rigidbody2D>();
        // Turning off kinematic lets gravity act on the preview, and the equipped marker is hidden
        // at the same time.
        rb.isKinematic = false;

        m_equippedObject.SetActive(false);
    }

    public void PlayAnim(string anim)
    {
        if (m_anim && !string.IsNullOrEmpty(anim))
        {
            m_anim.Play(anim);
        }
    }

    public bool GetActive()
    {
        return m_selected;
    }

    private void SetEquipped()
    {
        m_selected = true;

        if (m_lockedObject)
        {
            m_lockedObject.SetActive(false);
        }
        m_equippedObject.SetActive(true);
    }

    private void SetEquipAvailable()
    {
        m_equippedObject.SetActive(false);

        if (m_lockedObject)
        {
            m_lockedObject.SetActive(false);
        }
    }

    private void SetPurchaseAvailable()
    {
        if (m_lockedObject)
        {
            m_lockedObject.SetActive(true);
        }
        m_equippedObject.SetActive(false);
    }

    public void OnPurchasePressed()
    {
        if (NeedsPurchase())
        {
        }
    }

    private void ProductPurchased(Evrario.Market.ProductManager.PurchaseResult result)
    {
        if (result == Evrario.Market.ProductManager.PurchaseResult.SUCCESS)
        {
            m_delegate.CupPurchased();
        }
    }

    public BallSpawner GetSpawner()
    {
        return m_spawner;
    }
}
