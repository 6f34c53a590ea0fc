/*
 * Lazily creates one shared TelemetryDisplayInformationService, calls Init on it before first
 * handing it out, and returns that same instance on later GetInstance calls.
 */
namespace DDMextension.BackGroundWorker {
    public class ClassTelemetryDisplayInformationService {

        private static TelemetryDisplayInformationService INSTANCE;

        public ClassTelemetryDisplayInformationService() {
        }

        public static TelemetryDisplayInformationService GetInstance() {
            if (INSTANCE == null)
            {
                INSTANCE = new TelemetryDisplayInformationService();
                INSTANCE.Init();
            }
            return INSTANCE;
        }

    }
}
