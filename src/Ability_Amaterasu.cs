/*
 * Non-instant ability that rains black fire. Start launches one AmaterasuProjectile from the
 * caster toward each cell of a 4 by 4 rect around the target and tracks it. Active stays true
 * while any tracked projectile or CustomFire still exists. End can also be triggered from a cancel
 * button that shows only while the ability is active, and it destroys everything tracked, marking
 * fires destroyable first. Both lists are saved by reference and recreated empty if loading leaves
 * them null.
 */
using System.Collections.Generic;
using System.Linq;
using TaranMagicFramework;
using Verse;
using Verse.AI;
using Verse.Sound;
using Verse.AI.Group;
using RimWorld;
using static RimWorld.FleckCreationData;
using UnityEngine;

namespace NarutoMod
{
    [HotSwappable]
    public class Ability_Amaterasu : Ability_Mangekyou_Base
    {
        public List<CustomFire> blackFires = new List<CustomFire>();
        public List<AmaterasuProjectile> blackFiresProjectiles = new List<AmaterasuProjectile>();
        public override bool IsInstantAction => false;
        public override bool Active
        {
            get
            {
                // Entries that are destroyed or null are ignored rather than pruned, so the lists
                // can hold dead references without keeping the ability active.
                if (blackFiresProjectiles.Any(x=>!x.DestroyedOrNull()))
                {
                    return true;
                }
                return blackFires.Any(x => !x.DestroyedOrNull());
            }
        }

        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            // Width and height 4 give 16 cells, so 16 projectiles are launched.
            var cells = CellRect.CenteredOn(curTarget.Cell, 4, 4);
            foreach (var cell in cells)
            {
                var projectile = ThingMaker.MakeThing(WN_DefOf.WN_AmaterasuProjectile) as AmaterasuProjectile;
                // Each projectile spawns at the caster and gets its ability link before Launch, so
                // the link exists for its whole flight.
                GenSpawn.Spawn(projectile, this.pawn.Position, this.pawn.Map);
                projectile.ability = this;
                projectile.Launch(this.pawn, cell, cell, ProjectileHitFlags.IntendedTarget);
                this.blackFiresProjectiles.Add(projectile);
            }
        }

        public override void End()
        {
            base.End();
            DestroyThings(blackFires.Cast<Thing>().ToList());
            DestroyThings(blackFiresProjectiles.Cast<Thing>().ToList());
            blackFires.Clear();
            blackFiresProjectiles.Clear();
        }

        private void DestroyThings(List<Thing> things)
        {
            // Destroyed or null entries are skipped, so End still works after some fires have
            // already burnt out.
            foreach (var thing in things)
            {
                if (!thing.DestroyedOrNull())
                {
                    if (thing is CustomFire customFire)
                    {
                        customFire.canDestroy = true;
                    }
                    thing.Destroy();
                }
            }
            things.Clear();
        }

        public override IEnumerable<Gizmo> GetGizmos()
        {
            // The cancel button takes the Order of the last base gizmo so it sorts beside them;
            // with no base gizmos it uses 0.
            float order = 0f;
            foreach (var item in base.GetGizmos())
            {
                order = item.Order;
                yield return item;
            }
            if (ShouldShowGizmos && Active)
            {
                yield return new Command_Action
                {
                    defaultLabel = "WN.CancelAmaterasu".Translate(),
                    defaultDesc = "WN.CancelAmaterasuDesc".Translate(),
                    icon = ContentFinder<Texture2D>.Get("UI/Icons/MangekyouS/CancelAmaterasu"),
                    action = delegate ()
                    {
                        End();
                    },
                    Order = order
                };
            }
        }

        public override void ExposeData()
        {
            base.ExposeData();

            Scribe_Collections.Look(ref blackFires, "blackFires", LookMode.Reference);
            Scribe_Collections.Look(ref blackFiresProjectiles, "blackFiresProjectiles", LookMode.Reference);
            // A load can leave the lists null, for example from a save without them; empty lists
            // keep Active and End from hitting null.
            if (Scribe.mode == LoadSaveMode.PostLoadInit)
            {
                if (this.blackFires == null)
                {
                    this.blackFires = new();
                }
                if (this.blackFiresProjectiles == null)
                {
                    this.blackFiresProjectiles = new();
                }
            }
        }
    }
}
