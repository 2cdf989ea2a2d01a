/*
 * Base for a dark web tab that builds a scrolling list of power item cards from a list of item
 * infos, placing category titles before the items of each category. A subclass supplies the card
 * asset id. UpdateUIList rebuilds the list, and RefreshPowerItems re-runs Setup on the existing
 * cards. Each card's buy request is routed to BuyItem, which marks every card as processing.
 */
namespace Crashers
{
    using System;
	using UnityEngine;
    using Happy.Localization;
    using System.Collections.Generic;
    using Zenject;
    using Object = UnityEngine.Object;

	public abstract class UI_DarkwebPowerItemTab : MonoBehaviour
	{
        [SerializeField]
        private Transform ScrollContent;
        [SerializeField]
        private Transform[] categoryTitles;

        [Inject]
        private IAssetProvider AssetProvider;
        [Inject]
        private UserAccount UserAccount;

        protected abstract string GetAssetId();

        protected List<UI_DarkwebPowerItem> m_powerItemEntries = new List<UI_DarkwebPowerItem>();

        #region Public methods
        /// <summary>
        /// Ignores which item was bought and puts every card into the processing look.
        /// </summary>
        protected virtual void BuyItem(IPowerItemInfo itemInfo, CurrencyId currencyId)
        {   foreach (var entry in m_powerItemEntries)
            {
                entry.SetAsProcessing();
            }
        }

        protected virtual void UpdateUIList(List<IPowerItemInfo> availableItems)
        {
            ClearList();
            CreatePowerItemEntries(availableItems);
        }

        /// <summary>
        /// Pairs cards and infos by position, so the list must be in the same order and at least as
        /// long as the list of cards.
        /// </summary>
        protected virtual void RefreshPowerItems(List<IPowerItemInfo> availableItems)
        {
            for (int i = 0; i < m_powerItemEntries.Count; i++)
            {
                m_powerItemEntries[i].Setup(availableItems[i]);
            }
        }
        #endregion
        
        #region Private methods
        private void CreatePowerItemEntries(List<IPowerItemInfo> powerItems)
        {
            
            // After the first loop, this holds the category of the last item whose category is
            // below 6.
            int tempCategory = -1;

            Dictionary<string, int> IdValues = new Dictionary<string, int>();

            bool showNoCategoryUnlocked = UserAccount.DoWeHaveEmptyCategories();

            foreach (var item in powerItems)
            {
                if(item.Category<6){
                    tempCategory = item.Category;
                    IdValues[item.Id] = tempCategory;
                }
            }

            // When the account has empty categories and there are more than two titles, the second
            // and third titles are hidden and categories above 1 move up by two: category 2 then
            // uses title index 3.
            if(showNoCategoryUnlocked&&categoryTitles.Length>2)
            {
                categoryTitles[1].gameObject.SetActive(false);
                categoryTitles[2].gameObject.SetActive(false);
                foreach (var item in powerItems)
                {
                    if(item.Category>1 && IdValues.ContainsKey(item.Id))
                    {
                        IdValues[item.Id] += 2;
                    }
                }
            }

            foreach (var powerItemInfo in powerItems)
			{
                if (categoryTitles != null && IdValues.ContainsKey(powerItemInfo.Id) && (IdValues[powerItemInfo.Id]<=categoryTitles.Length) && (IdValues[powerItemInfo.Id] != tempCategory))
                {
                    tempCategory = IdValues[powerItemInfo.Id];
                    int index = tempCategory - 1;

                    if (index < 0 || index >= categoryTitles.Length)
                    {
                        Debug.LogError("The index " + index + " is not a valid index. The categoryTitles array only has " + categoryTitles.Length + " members.");
                        Debug.LogError("Item: " + powerItemInfo.Id);
                        // An invalid index stops building, so the remaining items get no card.
                        return;
                    }

                    // Detaching and reattaching moves the title to the end of the scroll content,
                    // directly above the items created next.
                    categoryTitles[index].SetParent(null, false);
                    categoryTitles[index].SetParent(ScrollContent, false);
                    
                }

                GameObject entry = this.AssetProvider.Instantiate(this.GetAssetId(), this.GetType());

				entry.transform.SetParent(ScrollContent, false);
				entry.transform.localScale = Vector3.one;

                var componentEntry = entry.GetComponent<UI_DarkwebPowerItem>();
                componentEntry.Setup(powerItemInfo);
                componentEntry.OnSendBuyRequest += BuyItem;
                m_powerItemEntries.Add(componentEntry);
            }
        }

        /// <summary>
        /// Unsubscribes, disposes and releases each card through the asset provider before emptying
        /// the list.
        /// </summary>
        private void ClearList()
        {
            m_powerItemEntries.ForEach(element =>
            {
                element.OnSendBuyRequest -= BuyItem;
                element.Dispose();
                this.AssetProvider.Release(element.gameObject, this.GetType());
            });
            m_powerItemEntries.Clear();
        }
        #endregion
    }
}
