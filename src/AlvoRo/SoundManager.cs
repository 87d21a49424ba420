/*
 * Plays the interface sounds: each public method names one clip under UI/, played through the
 * plugin's Audio at the saved sound volume.
 */
using Plugins.AlneVex.ScriptTools;
using UnityEngine;

namespace AlvoRo
{
    public class SoundManager : Singleton<SoundManager>
    {
        public float SoundVolume
        {
            // Reads 1, full volume, until a SoundVolume has been saved.
            get { return PlayerPrefs.GetFloat("SoundVolume", 1f); }
        }

        public void ButtonClick() { play("button_click"); }
        public void Upgrade() { play("upgrade"); }
        public void GoldcardTouched() { play("goldcard_touched"); }
        public void CardTouched() { play("card_touched"); }
        public void BoxAttack() { play("box_attack"); }
        public void SearchItem() { play("search_item"); }
        public void SwapWeapon() { play("swap_weapon"); }

        void play(string sound)
        {
            Audio.PlaySound("UI/" + sound, SoundVolume);
        }
    }
}
