/*
 * Sets one perk row's icon by sprite name from its SpriteHolder and its description text.
 * MercenarieCardBack creates and fills these rows.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
	public class PerkLine : MonoBehaviour
	{
		[SerializeField] Image icon;
		[SerializeField] Text desc;
		[SerializeField] SpriteHolder spriteHolder;

		void Start()
		{

		}
	
		void Update()
		{
	
		}

		public void setSpriteName(string spriteName)
		{
			icon.sprite = spriteHolder.GetSprite(spriteName);
		}

		public void setDesc(string str)
		{
			desc.text = str;
		}
	}
}
