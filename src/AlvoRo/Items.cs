/*
 * Holds a fixed catalog of four items, one for each ItType. It looks up pack sizes by item type
 * and items by ammo type.
 */
using System.Collections.Generic;
using System.Linq;

namespace AlvoRo
{
    public class Items : Singleton<Items>
    {
        readonly List<IngameItem> all = new List<IngameItem>()
        {
            new IngameItem(IngameItem.ItType.Medkit, IngameItem.AmmoType.None, 0),
            new IngameItem(IngameItem.ItType.RifleAmmo, IngameItem.AmmoType.Rifle, 10),
            new IngameItem(IngameItem.ItType.SniperAmmo, IngameItem.AmmoType.Sniper, 3),
            new IngameItem(IngameItem.ItType.ChaingunAmmo, IngameItem.AmmoType.Chaingun, 20)
        };

        public List<IngameItem> GetAll()
        {
            // This is the catalog list itself, so a caller's changes alter the catalog.
            return all;
        }

        public int GetAmmoValue(IngameItem.ItType type)
        {
            // First throws if nothing matches, but every ItType has an entry here.
            return all.First(i => i.Type == type).AmmoValue;
        }

        public IngameItem GetItemByAmmoType(IngameItem.AmmoType ammoType)
        {
            // AmmoType.None gives the medkit, the only entry without ammo.
            return all.First(i => i.GetAmmoType() == ammoType);
        }
    }
}
