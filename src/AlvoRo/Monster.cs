/*
 * A monster, known only by its kind, which quest targets name by enum index.
 */
namespace AlvoRo
{
    public class Monster
    {
        public enum MnType
        {
            Zombie,
            Spider,
            Mutant,
            Brute
        }

        public MnType Type;

        public Monster(MnType type)
        {
            Type = type;
        }
    }
}
