/*
 * Exposes the dark web screen and its crafting popup to the tutorial, and tops up materials for
 * it. Injection raises the loaded event. Initialise takes the UI_DarkWeb from the parent state's
 * active UI, subscribes to crafting-popup messages and then raises the ready event.
 * UnloadTutorialEntry drops that subscription before the base unload. Material grants and
 * timed-offer requests go out as messages on the messenger hub.
 */
using System;
using System.Collections.Generic;
using Crashers;
using UnityEngine;

namespace Crashers
{
    public class DarkWebStateEntry : TutorialStateEntry
    {
        [Fraction.FractionEvent(Category = "Crashers/Load_API/DarkWeb")]
        public event Action<UI_DarkWeb> OnDarkWebTutorialIsReady = (overviewScreen) => { };

        [Fraction.FractionEvent(Category = "Crashers/Load_API/DarkWeb")]
        public event Action OnDarkWebTutorialIsLoaded = () => { };

        [Fraction.FractionEvent]
        public event Action<UIPopupTradeMaterialDialog> OnCraftingPopupOpened = (craftingPopup) => { };

        /// <summary>
        /// Token returned by the subscription in Initialise. UnloadTutorialEntry needs it to
        /// unsubscribe.
        /// </summary>
        Happy.Messages.HappyMessageSubscriptionToken m_darkWebCraftingPopupOpenedSubscription;

        public UI_DarkWeb DarkWebScreen { get; private set; }

        [Zenject.PostInject]
        public void PostInject()
        {
            OnDarkWebTutorialIsLoaded();
        }

        [Fraction.FractionFunction]
        public override void Initialise(string loaderId)
        {
            base.Initialise(loaderId);

            var screen = UISystem.GetActiveUIForState(ParentStateLoaderID);
            DarkWebScreen = screen.GetComponent<UI_DarkWeb>();

            m_darkWebCraftingPopupOpenedSubscription = m_messengerHub.Subscribe<DarkWebCraftingPopupOpenedMsg>(HandleDarkWebCraftingPopupOpened);

            OnDarkWebTutorialIsReady(DarkWebScreen);
        }

        [Fraction.FractionFunction]
        public void CheckAndAddTutorialMaterials(int MaterialsNeeded, string MaterialsToAddId)
        {
            // Works out the shortfall. With MaterialsNeeded 5, a missing entry gives 5 and an
            // amount of 3 gives 2. An amount of 5 or more gives 0, so nothing is sent.
            var matAmountToAdd = 0;
            if (!m_userAccountData.Materials.ContainsKey(MaterialsToAddId))
            {
                matAmountToAdd = MaterialsNeeded;
            }
            else
            {
                if (m_userAccountData.Materials[MaterialsToAddId].Amount < MaterialsNeeded)
                {
                    matAmountToAdd = MaterialsNeeded - m_userAccountData.Materials[MaterialsToAddId].Amount;
                }
            }
            if (matAmountToAdd > 0)
            {
                // The material is looked up by its string id but sent keyed by its int id form.
                // This lookup runs only when a grant is needed.
                SingleMaterialInfo matInfo = m_frontendDataProvider.MaterialFrontendData.Materials[MaterialsToAddId];
                string matIntId = m_frontendDataProvider.MaterialFrontendData.GetIntIdFromStringId(matInfo.Id);
                var newMats = new Dictionary<string, MaterialData>();
                newMats.Add(matIntId, new MaterialData(matIntId, matInfo.LocaId, matAmountToAdd));
                m_messengerHub.Publish(new GiveMaterialsMsg(this, newMats));
            }
        }

        [Fraction.FractionFunction]
        public void GetTimedOffers()
        {
            m_messengerHub.Publish(new GetTimedOffersMsg(this, m_userAccountData.CurrentCar));
        }

        public override void UnloadTutorialEntry()
        {
            m_messengerHub.Unsubscribe<DarkWebCraftingPopupOpenedMsg>(m_darkWebCraftingPopupOpenedSubscription);

            base.UnloadTutorialEntry();
        }

        void HandleDarkWebCraftingPopupOpened(DarkWebCraftingPopupOpenedMsg message)
        {
            // Passes the popup carried by the message on to the tutorial event.
            OnCraftingPopupOpened(message.CraftingPopup);
        }
    }
}
