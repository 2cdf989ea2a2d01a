/*
 * Exposes the shop screen to tutorial scripts. OnShopTutorialIsLoaded is raised at injection.
 * Initialise starts a coroutine that polls each frame until the parent state has an active UI,
 * then raises OnShopTutorialIsReady with its UI_Shop. It also reports the user's amount of a
 * material.
 */
using System;
using System.Collections;
using Fraction;

namespace Crashers
{
    public class ShopStateEntry : TutorialStateEntry
    {
        [FractionEvent(Category = "Crashers/Load_API/Shop")]
        public event Action<UI_Shop> OnShopTutorialIsReady = (shopScreen) => { };

        [FractionEvent(Category = "Crashers/Load_API/Shop")]
        public event Action OnShopTutorialIsLoaded = () => { };

        public UI_Shop ShopScreen { get; private set; }

        [Zenject.PostInject]
        public void PostInject()
        {
            OnShopTutorialIsLoaded();
        }

        [FractionFunction]
        public override void Initialise(string loaderId)
        {
            base.Initialise(loaderId);
            StartCoroutine(Co_WaitForScreenToBeLoaded(loaderId));
        }

        [FractionFunction]
        public int GetUserMaterialAmount(string materialId)
        {
            // a material the account has no entry for reads as 0, for example an unknown id
            // returns 0 instead of throwing.
            return m_userAccountData.Materials.ContainsKey(materialId) ? m_userAccountData.Materials[materialId].Amount : 0;
        }

        IEnumerator Co_WaitForScreenToBeLoaded(string loaderId)
        {
            // polls once per frame with no timeout, so ShopScreen stays unset until the parent
            // state's UI is active.
            while (!UISystem.HasActiveUIForState(ParentStateLoaderID))
                yield return null;

            var screen = UISystem.GetActiveUIForState(ParentStateLoaderID);
            ShopScreen = screen.GetComponent<UI_Shop>();
            OnShopTutorialIsReady(ShopScreen);
        }
    }
}
