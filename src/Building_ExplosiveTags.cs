/*
 * Explosive trap that also springs from range: each tick every pawn within 2.9 cells, other than
 * on the trap cell, is added to touchingPawns and gets one CheckSpring roll on entry.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;

namespace NarutoMod
{
	public class Building_ExplosiveTags : Building_TrapExplosive
	{
		public override void Tick()
		{
			base.Tick();
			if (Spawned)
			{
				var cells = GenRadial.RadialCellsAround(Position, 2.9f, true).ToList();
				foreach (var cell in cells)
				{
					if (cell.InBounds(Map) && cell != Position)
					{
						var thingList = cell.GetThingList(Map);
						for (int i = 0; i < thingList.Count; i++)
						{
							if (thingList[i] is Pawn p && !touchingPawns.Contains(p))
							{
								touchingPawns.Add(p);
								CheckSpring(p);
							}
						}
					}
				}

				// Pawns that despawn or leave the area are dropped, so re-entering rolls again.
				for (int i = touchingPawns.Count - 1; i >= 0; i--)
				{
					var pawn = touchingPawns[i];
					if (pawn is null || !pawn.Spawned || !cells.Contains(pawn.Position))
					{
						touchingPawns.RemoveAt(i);
					}
				}
			}
		}
	}
}
