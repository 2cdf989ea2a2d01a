/*
 * Shows one randomly chosen loaded ad in a UI image and tells the first-scene loader whether to
 * skip the ad. Awake starts loading offers. Its callback either passes an ad to SetTextureToUI,
 * which sizes the image and clears skipAd, or sets skipAd when nothing loaded. GoToAdd opens the
 * stored link and sets skipAd.
 */
using UnityEngine; using UnityEngine.UI; using System.Collections;

namespace Crashers
{


    public class UI_BlipVerts : MonoBehaviour {

        [SerializeField] BlipVertsEnhanced BlipVertsControl;
        [SerializeField] Image AdImage;
        [SerializeField] FirstSceneLoader _FirstTimeLoader;

        string adUrl;



        public void SetTextureToUI(Texture2D tex, string URL)
        {
            Sprite NewSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5F, 0.5F));

            AdImage.sprite = NewSprite;
            AdImage.SetNativeSize();
            // The image ends up at twice the size SetNativeSize gives it.
            AdImage.rectTransform.sizeDelta = AdImage.rectTransform.sizeDelta * 2;
            adUrl = URL;
            AdImage.enabled = true;

            float division; 
            // Oversized images are shrunk with their aspect ratio kept: a 1600x800 size becomes
            // 1000x500, and 600x1200 becomes 300x600.
            if (AdImage.rectTransform.sizeDelta.x > 1000 || AdImage.rectTransform.sizeDelta.y > 600)
            {
                // Square sizes take the portrait branch.
                if (AdImage.rectTransform.sizeDelta.x > AdImage.rectTransform.sizeDelta.y) // landscape
                {

                    division = AdImage.rectTransform.sizeDelta.y / AdImage.rectTransform.sizeDelta.x;
                    AdImage.rectTransform.sizeDelta = new Vector2(1000, division*1000);

                }
                else // portrait
                {
                    division = AdImage.rectTransform.sizeDelta.x / AdImage.rectTransform.sizeDelta.y;
                    AdImage.rectTransform.sizeDelta = new Vector2(division*600, 600);
                }
            }

            _FirstTimeLoader.skipAd = false;

        }

        public void GoToAdd()
        {
            if(!string.IsNullOrEmpty(adUrl))
            {
                Application.OpenURL(adUrl);
            }

            // Set whether or not a URL was stored.
            _FirstTimeLoader.skipAd = true;
            
        }

        void Awake()
        {
            

            // Ads are read from GetLoadedAds only inside the callback, after loading completes.
            BlipVertsControl.LoadAdOffers(

               () =>
               {
                   var tempLoadedAdsList = BlipVertsControl.GetLoadedAds();
                   if (tempLoadedAdsList.Count > 0)
                   {
                       int randomAdIndex = Random.Range(0, tempLoadedAdsList.Count);

                       if (randomAdIndex == tempLoadedAdsList.Count)
                       {
                           randomAdIndex = 0;
                       }

                       SetTextureToUI(tempLoadedAdsList[randomAdIndex].AdTexture, tempLoadedAdsList[randomAdIndex].URLWhenClicked);
                   }
                   else
                   {
                       // With no loaded ads there is nothing to show, so the loader is told to
                       // skip.
                       _FirstTimeLoader.skipAd = true;

                   }

               }  



               );


        }



    }


}
