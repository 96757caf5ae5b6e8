using RimWorld;
using RimWorld.Planet;
using System.Collections.Generic;
using System.Linq;
using TaranMagicFramework;
using Verse;

namespace NarutoMod
{
    /// <summary>
    /// Turns the user's map weather to gentle snow when the power starts. While its animations run,
    /// the power's buttons are replaced by one cancel button that ends it, and once they stop the
    /// normal buttons come back. IsInstantAction is false, so the power goes on after it starts.
    /// </summary>
    public class Ability_Blizzard : Ability
    {
        public override bool IsInstantAction => false;

        public override void Start(bool consumeEnergy = true)
        {
            base.Start(consumeEnergy);
            pawn.Map.weatherManager.TransitionTo(WN_DefOf.SnowGentle);
        }

        public override IEnumerable<Gizmo> GetGizmos()
        {
            if (animations.Any())
            {
                Command_Action cancelCommand = new Command_Action();
                cancelCommand.defaultLabel = "WN.CancelBlizzard".Translate();
                cancelCommand.icon = AbilityIcon();
                cancelCommand.action = delegate
                {
                    End();
                };
                yield return cancelCommand; 
            }
            else
            {
                foreach (var gizmo in base.GetGizmos())
                {
                    yield return gizmo;
                }
            }
        }
    }
}
