/*
 * A table card that shows its face through a rect from a shared card atlas. It is drawn either as
 * an entry in a card set or through a pooled animation card. Setting Info registers the card's
 * "3d_" style with the atlas manager. When the rect is ready, the callback stores the UV and, for
 * a static card, writes position, rotation and UV into the card set under Id. Setting Static to
 * false fetches an animation card from the store. Setting it back copies the animation root's
 * transform onto the card and returns the animation card. CardStore, CardSet and Id must be set
 * before these calls.
 */
using UnityEngine;

public class Card : MonoBehaviour
{
    private CardInfo m_CardInfo;

    private bool m_Static = true;

    private CardSprite m_Sprite = new CardSprite();

    /// <summary>
    /// Holds a counted link to one atlas rect and calls back once that rect is valid.
    /// </summary>
    public class CardSprite
    {
        protected UIAtlasRect m_Sprite;

        protected UIStyle m_Style;

        public Texture Texture { get; set; }
        public Rect Rect { get; set; }
        public Material SpriteMaterial { get; set; }

        private System.Action m_Callback;

        public void SetSprite(string _Style, System.Action _Callback = null)
        {
            m_Style = UIRender.GetStyle("3d_" + _Style);
            m_Callback = _Callback;

            // Registration happens only with both a style and a material. Otherwise the callback
            // is never called.
            if ((m_Style != null) && (SpriteMaterial != null))
            {
                UIStyleState styleState = m_Style.GetStyleState(UIStyleStateType.Normal);

                if (CardAtlasManager.instance != null)
                {
                    CardAtlasManager.instance.Register(styleState.ImageName, styleState.ScaleMode, null, OnSpriteUpdate);
                }
            }
        }

        public void OnDestroy()
        {
            // Clearing the sprite releases its three counters and its change handler before the
            // atlas manager registration is removed.
            Sprite = null;

            if (CardAtlasManager.instance != null)
            {
                CardAtlasManager.instance.Unregister(OnSpriteUpdate);
            }
        }

        public UIAtlasRect Sprite
        {
            get
            {
                return m_Sprite;
            }
            set
            {
                // Assigning the same rect returns early, so the counters are not raised twice.
                if (m_Sprite == value)
                {
                    return;
                }

                // The old rect is unhooked and its link, on-screen and enabled counters are
                // lowered before the new rect's are raised. This keeps each rect's counts in step
                // with the cards that hold it.
                if (m_Sprite != null)
                {
                    m_Sprite.OnValidChanged -= OnSpriteUpdate;
                    m_Sprite.LinkCounter--;
                    m_Sprite.OnScreenCounter--;
                    m_Sprite.EnabledCounter--;
                }

                m_Sprite = value;

                if (value != null)
                {
                    value.OnValidChanged += OnSpriteUpdate;
                    value.LinkCounter++;
                    value.OnScreenCounter++;
                    value.EnabledCounter++;
                }
            }
        }

        /// <summary>
        /// Adopts the rect passed in, takes its UV with the style's overflow, and sets the texture
        /// and calls back only when a material and callback exist.
        /// </summary>
        protected virtual void OnSpriteUpdate(UIAtlasRect _Sprite)
        {
            if (m_Style != null)
            {
                Sprite = _Sprite;

                if ((Sprite != null) && (Sprite.Valid))
                {
                    Rect = Sprite.GetUV(m_Style.Overflow);

                    if ((SpriteMaterial != null) && (m_Callback != null))
                    {
                        Texture = Sprite.Atlas.Texture;

                        if (m_Callback != null)
                        {
                            m_Callback.Invoke();
                        }
                    }
                }
            }
        }
    }

    public BlackjackBaseDealerAnimator.HandDescriptor PlacedHand { get; set; }

    public int PlaceIndexInHand { get; set; }

    public bool ViewInHand { get; set; }

    public CardInfo Info
    {
        get
        {
            return m_CardInfo;
        }
        set
        {
            m_CardInfo = value;
            if (value != null)
            {
                m_Sprite.SetSprite(value.ToString(),
                                   delegate
                                   {
                                       // The atlas callback can arrive after the card object is
                                       // destroyed. Unity's overloaded null check skips the update
                                       // in that case.
                                       if (this != null)
                                       {
                                           UV = new Vector2(m_Sprite.Rect.x, m_Sprite.Rect.y);

                                           if (m_Static)
                                           {
                                               // Only static cards write into the card set. A card
                                               // that is animating is shown by its animation card
                                               // instead.
                                               CardSet.SetAttribs(Id, transform.position, transform.rotation, UV);
                                           }
                                       }
                                   });
            }
            else
            {
                // Clearing Info drops the atlas rect link. The stored UV and the card set entry
                // are left as they were.
                m_Sprite.Sprite = null;
            }
        }
    }

    public bool Static
    {
        get
        {
            return m_Static;
        }
        set
        {
            m_Static = value;

            if (!m_Static)
            {
                if (AnimationCard == null)
                {
                    // An animation card already held is reused, so the store is asked only when
                    // there is none.
                    AnimationCard = CardStore.FetchAnimationCard(this);
                }

                AnimationCard.RootTransform.localPosition = Vector3.zero;
                AnimationCard.RootTransform.localRotation = Quaternion.identity;
                transform.hasChanged = true;
            }
            else if (AnimationCard != null)
            {
                // The card takes the animation root's final position, rotation and scale before
                // the animation card goes back to the store, so it stays where the animation left
                // it.
                transform.position = AnimationCard.RootTransform.position;
                transform.rotation = AnimationCard.RootTransform.rotation;
                transform.localScale = AnimationCard.RootTransform.localScale;

                CardStore.UtilizeCard(AnimationCard);
                AnimationCard = null;
            }
        }
    }

    public Material Material
    {
        get
        {
            return m_Sprite.SpriteMaterial;
        }
        set
        {
            m_Sprite.SpriteMaterial = value;
        }
    }

    public BlackjackCardStore CardStore { get; set; }

    public BlackjackCardSet CardSet { get; set; }

    public AnimationCard AnimationCard { get; set; }

    public BlackjackActionsPool ActionsPool { get; set; }

    public Vector2 UV { get; set; }

    public int Id { get; set; }

    public void CopyMaterials(UnityEngine.SkinnedMeshRenderer _Mr)
    {
        // An animation card is needed here. Slot 0 gets its back material and slot 1 its face
        // material. The array is read, changed and assigned back because Unity's materials getter
        // returns a copy.
        if (m_Sprite != null)
        {
            var materials = _Mr.materials;
            materials[0] = AnimationCard.BackMaterial;
            materials[1] = AnimationCard.FaceMaterial;
            _Mr.materials = materials;
        }
    }

    public void Utilize()
    {
        CardSet.UtilizeCard(this);
    }

    private void OnDestroy()
    {
        m_Sprite.OnDestroy();

        // An animation card still held when the card is destroyed is returned to the store.
        if (AnimationCard != null)
        {
            CardStore.UtilizeCard(AnimationCard);
            AnimationCard = null;
        }
    }

    private void Awake()
    {
        // Each card gets its own actions pool component when it wakes.
        ActionsPool = gameObject.AddComponent<BlackjackActionsPool>();
    }
}
