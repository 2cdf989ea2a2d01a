/*
 * Asset that maps icon Ids to sprites from two parallel serialized lists, paired by index. The
 * dictionary is built on first access and reused, so later list edits are not seen, and SetSprite
 * changes only the built dictionary. GetSprite throws on an unknown Id, while TryGetSprite,
 * GetSpriteOrNull and HasSprite do not.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Happy.UI {
	[CreateAssetMenu(order = 521)]
	public class HappySpriteDictionary : ScriptableObject {
		#region fields
		[SerializeField]
		private List<string> IconIds = new List<string>();
		[SerializeField]
		private List<Sprite> IconSprites = new List<Sprite>();

		private Dictionary<string, Sprite> _IconDictionary;
		#endregion


		#region properties
		private Dictionary<string, Sprite> IconDictionary {
			get {
				if(this._IconDictionary == null) {
					this._IconDictionary = new Dictionary<string, Sprite>(IconIds.Count);

					// Example: 5 ids and 3 sprites pair the first 3; the other 2 map to null, so
					// HasSprite is true while the sprite is null.
					int overlap = Mathf.Min(IconIds.Count, IconSprites.Count);

					for(int IconIndex = 0; IconIndex < overlap; IconIndex++) {
						string LocaliconId = IconIds[IconIndex];
						if(LocaliconId == null || LocaliconId == string.Empty) {
							continue;
						}
						// Dictionary.Add throws when an Id appears twice in the list.
						this._IconDictionary.Add(LocaliconId, IconSprites[IconIndex]);
					}

					for(int IconIndex = overlap; IconIndex < IconIds.Count; IconIndex++) {
						string LocaliconId = IconIds[IconIndex];
						if(LocaliconId == null || LocaliconId == string.Empty) {
							continue;
						}
						this._IconDictionary.Add(LocaliconId, null);
					}
				}
				return this._IconDictionary;
			}
		}
		#endregion


		#region public
		public Sprite GetSprite(string id) {
			return this.IconDictionary[id];
		}

		public bool TryGetSprite(string id, out Sprite Sprite) {
			return this.IconDictionary.TryGetValue(id, out Sprite);
		}

		public Sprite GetSpriteOrNull(string id){
			Sprite Sprite = null;
			this.IconDictionary.TryGetValue(id, out Sprite);
			return Sprite;
		}

		public bool HasSprite(string id) {
			return this.IconDictionary.ContainsKey(id);
		}

		public void SetSprite(string id, Sprite Sprite) {
			this.IconDictionary[id] = Sprite;
		}

		/// <summary>
		/// Copies the serialized list, so empty Ids are included and Ids added only through
		/// SetSprite are not.
		/// </summary>
		public List<string> GetKeys() {
			return new List<string>(this.IconIds);
		}
		#endregion
	}
}
