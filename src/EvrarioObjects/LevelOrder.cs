/*
 * Server document exposing an ordered array of level IDs under the ordered_level_ids key.
 */
using Evrario;

namespace EvrarioObjects
{
    public class LevelOrder : ServerObjectDocument
    {
        public string[] orderedLevelIDs;
        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("ordered_level_ids", () => orderedLevelIDs);
        }
    }
}
