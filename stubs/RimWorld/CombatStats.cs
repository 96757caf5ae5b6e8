// Stand-in for the game's verb numbers (cooldown, armour penetration, the body parts a tool strikes with): not the real game.
using System.Runtime.CompilerServices;

namespace Verse
{
    public partial class BodyPartGroupDef : Def { }

    public partial class Tool
    {
        public BodyPartGroupDef linkedBodyPartsGroup;
        public float armorPenetration;
    }

    public partial class VerbProperties
    {
        public BodyPartGroupDef linkedBodyPartsGroup;

        public bool IsMeleeAttack => verbClass != null && typeof(Verb_MeleeAttack).IsAssignableFrom(verbClass);

        public BodyPartGroupDef AdjustedLinkedBodyPartsGroup(Tool tool) => tool != null ? tool.linkedBodyPartsGroup : linkedBodyPartsGroup;

        /// <summary>
        /// Equipment and stuff are ignored in this stub, while the game lets the stuff scale a
        /// tool's cooldown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public float AdjustedCooldown(Tool tool, Pawn attacker, ThingDef equipment, ThingDef equipmentStuff) => tool?.cooldownTime ?? defaultCooldownTime;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public float AdjustedArmorPenetration(Verb ownerVerb, Pawn attacker) => ownerVerb.tool?.armorPenetration ?? 0f;
    }
}
