/*
 * Drives the post-load stage: one pass over API calls, then repeated passes over returning calls.
 * The passes stop when a pass runs nothing or when a hundred passes are reached. If any returning
 * call is still waiting, it returns false and logs every leftover operation. In every case,
 * including an exception, it empties both queues afterwards.
 */
using InscryptionAPI.Card;

namespace JSONLoader3.Subperipheral.PostLoadUtils
{
    /// <summary>
    /// <see cref="PostLoadHandler"/> deals with all the Post Load tasks that need to be done, after other types like cards are loaded but before the game is reloaded.
    /// </summary>
    public class PostLoadHandler
    {
        /// <summary>
        /// Handles all the core tasks that need to be done on Post Load, after all the other content has been loaded.
        /// </summary>
        public static bool PostLoad()
        {
            try
            {
                JSONLoader3.FormatLogger("Info", "PostLoadHandler", "Now Handling any straggling API Based Operations, or any Return Calls we needed to delay in order to accurately add the item to the game. We are going to start with API Calls.");
                OperationExecutor.ProcessAPICallOperations();

                JSONLoader3.FormatLogger("Info", "PostLoadHandler", "Now Handling any Returning Calls that still need to run.");
                // The pass cap bounds the loop if operations keep running on every pass.
                int maxPasses = 100;
                int pass = 0;
                while (pass < maxPasses)
                {
                    pass++;
                    if (OperationExecutor.ProcessReturningCallOperations() == 0)
                    {
                        break;
                    }
                }
                var completed = true;
                // Anything left here had a condition that never held during the passes made.
                if (OperationStorage.allReturningCallsPublic.Count > 0)
                {
                    completed = false;
                    JSONLoader3.FormatLogger("Warning", "PostLoadHandler", $"{OperationStorage.allReturningCallsPublic.Count} Returning Calls remain unresolved after {pass} processing passes.");
                    foreach (var op in OperationStorage.GetQueuedReturningCallOperations())
                    {
                        JSONLoader3.FormatLogger("Warning", "PostLoadHandler", $"Unresolved Returning Call (Priority: {op.Priority}, Operator: {op.Operation}): {op.GetDiagnostic()}");
                    }

                }
                return completed;
            }
            finally
            {
                // Runs even when processing throws, so the next reload starts with empty queues;
                // unresolved returning calls are discarded too.
                OperationStorage.ClearOperations();
                JSONLoader3.FormatLogger("Debug", "PostLoadHandler", "Finished Clearing the Operation Queues.");
            }
        }
    }
}
