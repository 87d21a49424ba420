/*
 * Names what a map room can hold; the content manager passes these kinds, with room ids, through
 * its events.
 */
namespace AlvoRo
{
    public static class Content
    {
        /// <summary>
        /// What a room holds.
        /// </summary>
        public enum CnType
        {
            Empty,
            Start,
            Finish,
            Box,
            Ambush,
            Item,
            Corpse,
            AmmoTerminal,
            HealTerminal
        }
    }
}
