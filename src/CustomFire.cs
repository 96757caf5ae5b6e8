/*
 * Runs fires whose def's FireExtension scales spread, growth, damage and resistance to
 * extinguishing, reworking the base fire's per-tick loop. Each tick handles sound, smoke, sparks
 * and spreading; every 150 ticks DoComplexCalcsOverride gathers flammable things, damages one,
 * pushes heat and grows the fire up to 1.75. Spreading goes either straight to a neighbouring cell
 * or through a SparkCustom projectile, which starts a fire of the same def where it lands. The
 * static helpers attach or spawn these fires for other code, such as the black-flame projectile.
 */
using RimWorld;
using System.Collections.Generic;
using TaranMagicFramework;
using UnityEngine;
using Verse;
using Verse.Sound;

namespace NarutoMod
{
    public class CustomFire : Fire, ISizeReporter
    {
        /// <summary>
        /// Lets Destroy go through even when the extension makes the fire immune to extinguishing;
        /// it is set when the fire runs out of fuel or its pawn is dead, and by the code that
        /// ends it.
        /// </summary>
        public bool canDestroy;
        /// <summary>
        /// Attached fires read as burning on their parent; loose fires use the def label.
        /// </summary>
        public override string Label
        {
            get
            {
                if (parent != null)
                {
                    return "FireOn".Translate(this.parent.LabelCap, this.parent);
                }
                return this.def.label;
            }
        }

        public override string InspectStringAddon
        {
            get
            {
                string result = "Burning".Translate();
                result += " (" + "FireSizeLower".Translate((this.fireSize * 100f).ToString("F0")) + ")";
                return result;
            }
        }

        /// <summary>
        /// A spread multiplier of 2 halves the base interval, so spreading is twice as often; with
        /// 0 the result is infinite, and Tick skips spreading altogether.
        /// </summary>
        private float SpreadIntervalOverride
        {
            get
            {
                var spreadInterval = this.SpreadInterval;
                var modExtension = this.def.GetModExtension<FireExtension>();
                if (modExtension != null)
                {
                    spreadInterval /= modExtension.spreadRateMultiplier;
                }    
                return spreadInterval;
            }
        }

        private float GrowRateMultiplier
        {
            get
            {
                var modExtension = this.def.GetModExtension<FireExtension>();
                if (modExtension != null)
                {
                    return modExtension.growRateMultiplier;
                }
                return 1f;
            }
        }
        private float DamageMultiplier
        {
            get
            {
                var modExtension = this.def.GetModExtension<FireExtension>();
                if (modExtension != null)
                {
                    return modExtension.damageMultiplier;
                }
                return 1f;
            }
        }
        private float ExtinguishDamageMultiplier
        {
            get
            {
                var modExtension = this.def.GetModExtension<FireExtension>();
                if (modExtension != null)
                {
                    return modExtension.extinguishDamageMultiplier;
                }
                return 1f;
            }
        }
        /// <summary>
        /// When true, the fire keeps burning on terrain that would normally put fires out.
        /// </summary>
        private bool FlammableAlways
        {
            get
            {
                var modExtension = this.def.GetModExtension<FireExtension>();
                return modExtension != null && modExtension.flammableAlways;
            }
        }

        /// <summary>
        /// The override replaces the thing's own Flammability stat, so every target burns alike;
        /// with the default override of 1 this applies unless a def sets it to null.
        /// </summary>
        private float GetFlammability(Thing thing)
        {
            var modExtension = this.def.GetModExtension<FireExtension>();
            if (modExtension != null && modExtension.flammabilityOverride is float flammabilityOverride)
            {
                return flammabilityOverride;
            }
            return thing.GetStatValue(StatDefOf.Flammability);
        }

        private float GetFlammability(TerrainDef terrain)
        {
            var modExtension = this.def.GetModExtension<FireExtension>();
            if (modExtension != null && modExtension.flammabilityOverride is float flammabilityOverride)
            {
                return flammabilityOverride;
            }
            return terrain.GetStatValueAbstract(StatDefOf.Flammability);
        }

        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
            // Starts the spread counter at a random point in the interval so fires spawned
            // together don't all spread on the same tick.
            this.ticksSinceSpread = (int)(this.SpreadIntervalOverride * Rand.Value);
            this.graphicInt = this.def.graphicData.GraphicColoredFor(this);
        }

        public override void Tick()
        {
            this.ticksSinceSpawn++;
            // Recounts fires of this def only when the stored tick differs from the current one;
            // the count limits smoke and sparks once 15 or more exist.
            if (lastFireCountUpdateTick != Find.TickManager.TicksGame)
            {
                fireCount = Map.listerThings.ThingsOfDef(def).Count;
                lastFireCountUpdateTick = Find.TickManager.TicksGame;
            }
            if (this.sustainer != null)
            {
                this.sustainer.Maintain();
            }
            else if (!this.Position.Fogged(this.Map))
            {
                SoundInfo info = SoundInfo.InMap(new TargetInfo(this.Position, this.Map, false), MaintenanceType.PerTick);
                this.sustainer = SustainerAggregatorUtility.AggregateOrSpawnSustainerFor(this, SoundDefOf.FireBurning, info);
            }
            this.ticksUntilSmoke--;
            if (this.ticksUntilSmoke <= 0)
            {
                this.SpawnSmokeParticlesOverride();
            }
            if (fireCount < 15 && fireSize > 0.7f && Rand.Value < fireSize * 0.01f)
            {
                FleckMaker.ThrowMicroSparks(this.DrawPos, this.Map);
            }
            // Only fires above size 1 spread; growth in DoComplexCalcsOverride has to raise a new
            // 0.1 fire past that first.
            if (this.fireSize > 1f)
            {
                this.ticksSinceSpread++;
                FireExtension modExtension = this.def.GetModExtension<FireExtension>();
                // A zero or negative spread multiplier turns spreading off.
                if (modExtension == null || modExtension.spreadRateMultiplier > 0)
                {
                    if (this.ticksSinceSpread >= this.SpreadIntervalOverride)
                    {
                        this.TrySpreadOverride();
                        this.ticksSinceSpread = 0;
                    }
                }
            }
            if (this.IsHashIntervalTick(150))
            {
                this.DoComplexCalcsOverride();
            }
            // Fires that have lasted 7500 ticks start trying to burn the floor under them.
            if (this.ticksSinceSpawn >= 7500)
            {
                this.TryBurnFloor();
            }
        }

        public override void PreApplyDamage(ref DamageInfo dinfo, out bool absorbed)
        {
            base.PreApplyDamage(ref dinfo, out absorbed);
            // Scales incoming damage by the extinguish multiplier; with 0, any hit is fully
            // absorbed, so water and rain can't hurt the fire.
            dinfo.SetAmount(dinfo.Amount * ExtinguishDamageMultiplier);
            if (dinfo.Amount <= 0f)
            {
                absorbed = true;
            }
        }

        private void SpawnSmokeParticlesOverride()
        {
            if (fireCount < 15)
            {
                FleckMaker.ThrowSmoke(this.DrawPos, Map, this.fireSize);
            }
            // The glow is drawn only for loose fires above size 0.5, using a fleck named after the
            // def plus "Glow" when one exists.
            if (fireSize > 0.5f && parent == null)
            {
                ThrowFireGlow((DefDatabase<FleckDef>.GetNamedSilentFail(def.defName + "Glow") ?? FleckDefOf.FireGlow), this.Position.ToVector3Shifted(), Map, this.fireSize);
            }
            // Bigger fires smoke more often: size 1.5 gives 1 - 0.75 = 0.25, lerped toward the
            // short end of the smoke interval, plus up to 9 random ticks.
            float smokeLerp = this.fireSize / 2f;
            if (smokeLerp > 1f)
            {
                smokeLerp = 1f;
            }
            smokeLerp = 1f - smokeLerp;
            var smokeIntervalRange = SmokeIntervalRange;
            this.ticksUntilSmoke = smokeIntervalRange.Lerped(smokeLerp) + (int)(10f * Rand.Value);
        }

        public static void ThrowFireGlow(FleckDef fireGlow, Vector3 c, Map map, float size)
        {
            Vector3 loc = c;
            if (loc.ShouldSpawnMotesAt(map, true))
            {
                // Jitters the glow by up to half the fire size on each axis and drops it if that
                // lands off the map.
                loc += size * new Vector3(Rand.Value - 0.5f, 0f, Rand.Value - 0.5f);
                if (loc.InBounds(map))
                {
                    FleckCreationData dataStatic = FleckMaker.GetDataStatic(loc, map, fireGlow, Rand.Range(4f, 6f) * size);
                    dataStatic.rotationRate = Rand.Range(-3f, 3f);
                    dataStatic.velocityAngle = Rand.Range(0, 360);
                    dataStatic.velocitySpeed = 0.12f;
                    map.flecks.CreateFleck(dataStatic);
                }
            }
        }

        public override void Destroy(DestroyMode mode = DestroyMode.Vanish)
        {
            // Immune fires ignore destruction unless canDestroy was set; the check is made before
            // base.Destroy so such a fire stays spawned.
            if (ExtinguishDamageMultiplier <= 0 && !canDestroy)
            {
                return;
            }
            base.Destroy(mode);
        }
        private void DoComplexCalcsOverride()
        {
            bool doorInCell = false;
            // The list and maximum are rebuilt from scratch each pass, so they reflect only what
            // is in the cell now.
            flammableList.Clear();
            flammabilityMax = 0f;
            // A fire on a dead pawn is removed before any fuel or damage work, even an immune one.
            if (parent is Pawn pawn && pawn.Dead)
            {
                this.canDestroy = true;
                this.Destroy();
                return;
            }
            // Terrain that puts fires out leaves flammabilityMax at 0, which destroys the fire
            // below unless FlammableAlways is set.
            if (!(this.Position.GetTerrain(this.Map)).extinguishesFire || FlammableAlways)
            {
                if (parent == null)
                {
                    if (this.Position.TerrainFlammableNow(this.Map))
                    {
                        flammabilityMax = GetFlammability(Position.GetTerrain(this.Map));
                    }
                    List<Thing> list = this.Map.thingGrid.ThingsListAt(this.Position);
                    for (int i = 0; i < list.Count; i++)
                    {
                        Thing thing = list[i];
                        if (thing is Fire)
                        {
                            continue;
                        }
                        // Filth that can't burn is skipped before the door check, so it never
                        // counts as fuel.
                        if (thing is Filth && thing.GetStatValue(StatDefOf.Flammability) < 0.01f)
                        {
                            continue;
                        }
                        // A door in the cell cuts the heat this fire pushes to 15%.
                        if (thing is Building_Door)
                        {
                            doorInCell = true;
                        }
                        float flammability = GetFlammability(thing);
                        if (flammability < 0.01f)
                        {
                            continue;
                        }
                        flammableList.Add(list[i]);
                        if (flammability > this.flammabilityMax)
                        {
                            this.flammabilityMax = flammability;
                        }
                        // Loose fires above size 0.4 may set items in their cell alight, attaching
                        // a new fire of the same def at a fifth of this fire's size.
                        if (parent == null && this.fireSize > 0.4f && list[i].def.category == ThingCategory.Item && Rand.Chance(list[i].ChanceToAttachFireCumulative(150f)))
                        {
                            TryAttachFire(list[i], def, fireSize * 0.2f);                          
                        }
                    }
                }
                else
                {
                    // Attached fires burn only their parent, whatever lies on the cell.
                    flammableList.Add(parent);
                    flammabilityMax = GetFlammability(parent);
                }
            }
            // With no fuel the fire marks itself destroyable first, so even an immune fire goes
            // out here.
            if (this.flammabilityMax < 0.01f)
            {
                this.canDestroy = true;
                this.Destroy();
                return;
            }
            // Attached fires always damage their parent; loose fires pick a random fuel thing, and
            // items are spared until the fire reaches size 0.4.
            Thing target = (this.parent != null) ? this.parent : ((flammableList.Count <= 0) ? null : flammableList.RandomElement<Thing>());
            if (target != null && (this.fireSize >= 0.4f || target == this.parent || target.def.category != ThingCategory.Item))
            {
                this.DoFireDamageOverride(target);
            }
            if (this.Spawned)
            {
                // Heat scales with size: a size-1 fire pushes 160, or 24 beside a door.
                float heat = this.fireSize * 160f;
                if (doorInCell)
                {
                    heat *= 0.15f;
                }
                GenTemperature.PushHeat(this.Position, this.Map, heat);
                if (Rand.Value < 0.4f)
                {
                    // Roughly four passes in ten, melt snow within three cells per unit of fire
                    // size.
                    float radius = this.fireSize * 3f;
                    SnowUtility.AddSnowRadial(this.Position, this.Map, radius, -this.fireSize * 0.1f);
                }
                // Each 150-tick pass adds 0.0825 for fuel of flammability 1 at the default
                // multiplier, so a 0.1 fire reaches the 1.75 cap after 20 passes, about 3000
                // ticks.
                this.fireSize += 0.00055f * this.flammabilityMax * 150f * GrowRateMultiplier;
                if (this.fireSize > 1.75f)
                {
                    this.fireSize = 1.75f;
                }
                if (this.Map.weatherManager.RainRate > 0.01f && base.VulnerableToRain() && Rand.Value < 6f)
                {
                    // PreApplyDamage scales rain damage by the extinguish multiplier, so immune
                    // fires take none.
                    base.TakeDamage(new DamageInfo(DamageDefOf.Extinguish, 10, 0f, -1f, null, null, null, DamageInfo.SourceCategory.ThingOrUnknown, null));
                }
            }
        }

        /// <summary>
        /// Returns the new fire, or null when the thing can't hold one or already carries a fire of
        /// this def.
        /// </summary>
        public static CustomFire TryAttachFire(Thing t, ThingDef fireDef, float fireSize)
        {
            if (CanAttach(t, fireDef))
            {
                CustomFire fire = (CustomFire)ThingMaker.MakeThing(fireDef, null);
                fire.fireSize = fireSize;
                fire.AttachTo(t);
                GenSpawn.Spawn(fire, t.Position, t.Map);
                Pawn pawn = t as Pawn;
                if (pawn != null)
                {
                    // A pawn set alight drops everything it was doing and has the event counted in
                    // its records.
                    pawn.jobs.StopAll(false, true);
                    pawn.records.Increment(RecordDefOf.TimesOnFire);
                }
                return fire;
            }
            return null;
        }
        /// <summary>
        /// The check is per fire def, so a thing can carry fires of different defs at once.
        /// </summary>
        public static bool CanAttach(Thing t, ThingDef fireDef)
        {
            return FireUtility.CanEverAttachFire(t) && !t.HasAttachment(fireDef);
        }
        private void DoFireDamageOverride(Thing targ)
        {
            // The base hit is 0.0125 + 0.0036 per unit of size, times 150 and randomly rounded:
            // size 1 gives 2.415, so 2 or 3; at the 1.75 cap it is about 2.8, far below the 0.05
            // clamp.
            int damage = (Mathf.Clamp(0.0125f + 0.0036f * this.fireSize, 0.0125f, 0.05f) * 150f).RoundRandom();
            if (damage < 1)
            {
                damage = 1;
            }
            // The damage multiplier is applied after rounding and then truncated, so 2 at 1.5
            // gives 3 and 2 at 0.4 gives 0.
            damage = (int)(damage * DamageMultiplier);
            Pawn pawn = targ as Pawn;
            if (pawn != null)
            {
                BattleLogEntry_DamageTaken battleLogEntry_DamageTaken = new BattleLogEntry_DamageTaken(pawn, RulePackDefOf.DamageEvent_Fire, null);
                Find.BattleLog.Add(battleLogEntry_DamageTaken);
                DamageInfo damageInfo = new DamageInfo(WN_DefOf.WN_FlameCustom, damage, 0f, -1f, this, null, null, DamageInfo.SourceCategory.ThingOrUnknown, null);
                damageInfo.SetBodyRegion(BodyPartHeight.Undefined, BodyPartDepth.Outside);
                targ.TakeDamage(damageInfo).AssociateWithLog(battleLogEntry_DamageTaken);
                Apparel apparel;
                // Pawns also lose the same amount on one random piece of worn apparel.
                if (pawn.apparel != null && pawn.apparel.WornApparel.TryRandomElement(out apparel))
                {
                    apparel.TakeDamage(new DamageInfo(WN_DefOf.WN_FlameCustom, damage, 0f, -1f, this, null, null, DamageInfo.SourceCategory.ThingOrUnknown, null));
                    return;
                }
            }
            else
            {
                targ.TakeDamage(new DamageInfo(WN_DefOf.WN_FlameCustom, damage, 0f, -1f, this, null, null, DamageInfo.SourceCategory.ThingOrUnknown, null));
            }
        }

        /// <summary>
        /// Spreading draws a cell, gives up if it is off the map or fails the standard fire-start
        /// chance roll, then ignites neighbours directly but reaches far cells only by spark.
        /// </summary>
        private void TrySpreadOverride()
        {
            IntVec3 targetCell = this.Position;
            bool adjacent;
            if (Rand.Chance(0.8f))
            {
                // Radial pattern indices 1 to 8 are the eight cells around this one; this branch
                // is taken four times in five.
                targetCell = this.Position + GenRadial.ManualRadialPattern[Rand.RangeInclusive(1, 8)];
                adjacent = true;
            }
            else
            {
                // Indices 10 to 20 lie a bit farther out; these cells are reached only by a spark
                // launched along a clear line of sight.
                targetCell = this.Position + GenRadial.ManualRadialPattern[Rand.RangeInclusive(10, 20)];
                adjacent = false;
            }
            if (!targetCell.InBounds(this.Map))
            {
                return;
            }
            if (!Rand.Chance(FireUtility.ChanceToStartFireIn(targetCell, this.Map)))
            {
                return;
            }
            if (!adjacent)
            {
                CellRect sourceRect = CellRect.SingleCell(this.Position);
                CellRect targetRect = CellRect.SingleCell(targetCell);
                if (GenSight.LineOfSight(this.Position, targetCell, this.Map, sourceRect, targetRect, null))
                {
                    ((SparkCustom)GenSpawn.Spawn(WN_DefOf.WN_SparkCustom, this.Position, this.Map)).Launch(this, targetCell, targetCell, ProjectileHitFlags.All);
                    return;
                }
            }
            else
            {
                // Neighbouring cells get a new fire of the same def at size 0.1.
                TryStartFireIn(def, targetCell, Map, 0.1f);
            }
        }

        public static bool TryStartFireIn(ThingDef fireDef, IntVec3 c, Map map, float fireSize)
        {
            CustomFire customFire;
            return TryStartFireIn(fireDef, c, map, fireSize, out customFire);
        }
        /// <summary>
        /// Checks only that a fire could ever start in the cell, with no random roll, then spawns
        /// the fire.
        /// </summary>
        public static bool TryStartFireIn(ThingDef fireDef, IntVec3 c, Map map, float fireSize, out CustomFire customFire)
        {
            customFire = null;
            if (FireUtility.ChanceToStartFireIn(c, map) <= 0f)
            {
                return false;
            }
            customFire = GetCustomFire(fireDef, c, map, fireSize);
            return true;
        }

        public static CustomFire GetCustomFire(ThingDef fireDef, IntVec3 c, Map map, float fireSize)
        {
            // The spawned thing is returned as CustomFire, so a def using a different fire class
            // gives null even though a fire was spawned.
            Fire fire = (Fire)ThingMaker.MakeThing(fireDef, null);
            fire.fireSize = fireSize;
            return GenSpawn.Spawn(fire, c, map) as CustomFire;
        }
    }
    /// <summary>
    /// Per-def tuning read by CustomFire; a def with no extension burns at every default multiplier
    /// of 1.
    /// </summary>
    public class FireExtension : DefModExtension
    {
        public bool flammableAlways;
        public float spreadRateMultiplier = 1f;
        public float growRateMultiplier = 1f;
        public float damageMultiplier = 1f;
        public float extinguishDamageMultiplier = 1f;
        public float? flammabilityOverride = 1f;
    }

    /// <summary>
    /// Carries long-range spread: the launcher is the fire that threw it, and its def decides what
    /// kind of fire starts where the spark lands.
    /// </summary>
    public class SparkCustom : Projectile
    {
        public override void Impact(Thing hitThing, bool blockedByShield = false)
        {
            // The map is read before base.Impact, which removes the spark, so it is still
            // available for starting the fire.
            Map map = Map;
            base.Impact(hitThing, blockedByShield);
            CustomFire.TryStartFireIn(this.launcher.def, Position, map, 0.1f);
        }
    }
}
