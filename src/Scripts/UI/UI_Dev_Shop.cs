/*
 * Developer shop tab that lists virtual goods as purchase buttons. Show creates one button for
 * each virtual good that has both an iOS and a Google Play product id, labels it with the name and
 * description, and makes a click publish a purchase message for that good's short code. Hide
 * destroys the buttons, so they exist only between a Show and the next Hide.
 */
using System;
using System.Collections.Generic;
using Crashers;
using Crashers.UI;
using Happy.Messages;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Crashers.UI
{
    public class UI_Dev_Shop : MonoBehaviour, IUITab
    {

        [SerializeField]
        private Transform ScrollContent;
        [SerializeField]
        private GameObject ButtonTemplate;

        private List<Button> ButtonInstances = new List<Button>();

        [Inject]
        private IBalanceDataProvider BalanceDataProvider;
        [Inject]
        private IHappyMessengerHub MessageHub;
        public void Show()
        {
            gameObject.SetActive(true);

            SetupButtons();

        }

        private void SetupButtons()
        {
            foreach (var virtualGood in BalanceDataProvider.AvailableVirtualGoods)
            {
                //clean empty entries as well
                if (!String.IsNullOrEmpty(virtualGood.IosAppStoreProductId) &&
                   !String.IsNullOrEmpty(virtualGood.GooglePlayProductId))
                {
                    // The click handler captures this local, so each button buys its own good.
                    var shortCode = virtualGood.ShortCode;

                    GameObject instance = Instantiate<GameObject>(ButtonTemplate);

                    // Passing false for worldPositionStays keeps the template's local layout under
                    // the scroll content.
                    instance.transform.SetParent(ScrollContent, false);

                    instance.GetComponentInChildren<Text>().text = string
                        .Format("{0} ({1})", virtualGood.Name,
                            virtualGood.Description);

                    var btn = instance.GetComponent<Button>();
                    btn.onClick.AddListener(
                        () => MessageHub.Publish(new PurchaseIAPItemMessage(this, shortCode, true))
                        );
                    ButtonInstances.Add(btn);
                }

            }
        }
        public void Hide()
        {
            gameObject.SetActive(false);

            CleanButtons();
        }

        private void CleanButtons()
        {
            // Destroys the whole button GameObject rather than just the component, then empties
            // the list so the next Show starts fresh.
            ButtonInstances.ForEach(btn => Destroy(btn.gameObject));
            ButtonInstances.Clear();
        }
    }
}
