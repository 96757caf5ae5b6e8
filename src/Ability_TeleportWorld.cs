/*
 * Extends the ally teleport across maps. Start opens world targeting for a map tile with a spawned
 * colonist, jumps the camera there, then opens map targeting for an allied humanlike. Picking one
 * marks the ability active, records the target, spends energy and starts the overlay. DoAction
 * despawns the caster and spawns it beside the target on the target's map.
 */
using RimWorld;
using RimWorld.Planet;
using System.Linq;
using Unity.Jobs;
using Verse;
using Verse.Sound;

namespace NarutoMod
{
    public class Ability_TeleportWorld : Ability_Teleport
    {
        /// <summary>
        /// Targeting is driven from Start instead, with TargetingParams building the filter for a
        /// given caster.
        /// </summary>
        public override TargetingParameters TargetingParameters => null;

        protected TargetingParameters TargetingParams(Pawn caster)
        {
            return new TargetingParameters
            {
                canTargetPawns = true,
                validator = (TargetInfo x) =>
                {
                    if (caster != x.Thing)
                    {
                        if (x.Thing is Pawn ally && ally.RaceProps.Humanlike)
                        {
                            return ally.Faction == caster.Faction;
                        }
                    }
                    return false;
                }
            };
        }

        /// <summary>
        /// Returns the loaded map of a MapParent world object. Any other target gives null.
        /// </summary>
        public Map GetMap(GlobalTargetInfo target)
        {
            if (target.HasWorldObject)
            {
                if (target.WorldObject is MapParent mapParent && mapParent.HasMap)
                {
                    return mapParent.Map;
                }
            }
            return null;
        }

        public bool ValidateGlobalTarget(GlobalTargetInfo target)
        {
            Map map = GetMap(target);
            // A tile qualifies only if its map is loaded and has a spawned colonist, which also
            // gives the camera jump a pawn to land on.
            if (map != null && map.mapPawns.AnyColonistSpawned)
            {
                return true;
            }
            return false;
        }

        public override void Start(bool consumeEnergy = true)
        {            
            // The base Start is not called. Activation tick, active flag and energy cost are set
            // by hand in the map-target callback below.
            CameraJumper.TryJump(CameraJumper.GetWorldTarget(this.pawn), CameraJumper.MovementMode.Pan);
            Find.WorldTargeter.BeginTargeting(t =>
            {
                if (ValidateGlobalTarget(t))
                {
                    CameraJumper.TryJump(GetMap(t).mapPawns.SpawnedPawnsInFaction(Faction.OfPlayer).RandomElement());
                    Find.Targeter.BeginTargeting(TargetingParams(this.pawn), x =>
                    {
                        CameraJumper.TryJump(this.pawn);

                        lastActivatedTick = Find.TickManager.TicksGame;
                        Active = true;

                        target = x.Pawn;

                        this.pawn.rotationTracker.FaceTarget(x);
                        ConsumeEnergy(EnergyCost);
                        MakeAnimation(AbilityTier.overlayProps);
                    });
                    // Returning true closes world targeting once a valid tile is picked. False
                    // keeps it open.
                    return true;
                }
                return false;

            }, true, AbilityTier.icon, !pawn.IsCaravanMember(), null, null, ValidateGlobalTarget);                  
        }

        public override void DoAction()
        {
            // Walkability is checked on the target's map, and candidates are ordered by distance
            // from the caster's current cell coordinates.
            var landingCells = target.CellsAdjacent8WayAndInside().Where(x => x.Walkable(target.Map)).OrderBy(x => x.DistanceTo(pawn.Position)).ToList();
            var dest = landingCells.Any() ? landingCells.First() : target.Position;

            // Despawning first lets the caster be spawned onto a different map.
            this.pawn.DeSpawn();
            GenSpawn.Spawn(this.pawn, dest, this.target.Map);
            this.pawn.Notify_Teleported(true, true);
            End();
        }
    }
}
