// Replacement of the framework mod's ability projectiles and melee verb, written from the mod's calls.
using Verse;

namespace TaranMagicFramework
{
    public partial class Bullet_Ability : Bullet
    {
        public Ability ability;

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_References.Look(ref ability, "ability");
        }
    }

    public partial class Bullet_Animated : Bullet_Ability
    {
        public int curInd, prevTick;
        public Graphic_Animation Graphic_Animation => Graphic as Graphic_Animation;
    }

    public partial class Verb_MeleeAttackDamageAbility : Verb_MeleeAttackDamage
    {
        public Ability ability;
    }
}
