/*
 * Attaches graphic data to a def, and resolves that graphic's references during config-error
 * checking before returning the base errors.
 */
using System.Collections.Generic;
using Verse;

namespace NarutoMod
{
    public class FloorGraphicExtension : DefModExtension
    {
        public GraphicData graphicData;

        public override IEnumerable<string> ConfigErrors()
        {
            graphicData.ResolveReferencesSpecial();
            return base.ConfigErrors();
        }
    }
}
