/*
 * Server document tracking one integer position, mapped as current_mutation_index after the base
 * mappings.
 */
using Evrario;

namespace EvrarioObjects
{
    public class MutationHistoryData : ServerObjectDocument
    {
        /// <summary>
        /// Holds 0 until another value is assigned.
        /// </summary>
        public int currentMutationIndex = 0;
        
        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("current_mutation_index",()=>currentMutationIndex);
        }
    }
}
