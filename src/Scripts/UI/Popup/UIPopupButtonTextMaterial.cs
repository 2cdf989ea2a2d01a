/*
 * Adds material slots to the text-and-buttons popup. After the base Init, each UI_Material is set
 * up from the MaterialsData entry at its index, so that list must be at least as long as
 * Materials.
 */
using Happy;
using Happy.UI;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;

namespace Crashers
{
	public class UIPopupButtonTextMaterial : UIPopupButtonText {
		
		[SerializeField]
		protected List<UI_Material> Materials;

		public override void Init( PopupInfo popupInfo )
		{
			base.Init( popupInfo );

			SetupMaterials( popupInfo.MaterialsData );
		}

		private void SetupMaterials( List<SingleMaterialInfo> materials )
		{
			for ( int i = 0; i < Materials.Count;++i )
			{
				Materials[i].Setup( materials[i] );
			}
		}
	}
}
