/*
 * Carries the detection result; Result is get-only and fixed at construction.
 */
using Frontend.Services;

namespace Frontend.Domain.Messages {
    public sealed class BurnInitializedMessage {
        public DetectionResult Result { get; }

        public BurnInitializedMessage( DetectionResult result ) {
            Result = result;
        }
    }
}
