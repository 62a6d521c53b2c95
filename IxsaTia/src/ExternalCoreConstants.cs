/*
 * Singleton that reads external class definitions from XML files in the ExternalCoreConstants
 * folder. Each file's root may supply a game_saver definition, and GameSaveHandler builds one
 * instance from it on first access and returns that same instance afterwards.
 */
namespace IxsaTia {
    public class ExternalCoreConstants : ZenmevelAbstractExternalData {
        public static readonly ExternalCoreConstants Instance = new ExternalCoreConstants();
        private IGameSaver gameSaveHandler = null;

        public ExternalClassDefinition<IGameSaver> GameSaverClass;

        public IGameSaver GameSaveHandler {
            get {
                if ( gameSaveHandler == null ) {
                    // Needs GameSaverClass to have been loaded from the files before the first
                    // access; the instance is then cached.
                    gameSaveHandler = GameSaverClass.CreateNewInstance();
                }
                return gameSaveHandler;
            }
        }

        private ExternalCoreConstants() {
        }

        protected override string FolderName => "ExternalCoreConstants";

        protected override void ProcessSingleFileContents(ZenmevelXMLElement root) {
            ExternalClassDefinition<IGameSaver>.LoadDefinition( ref GameSaverClass, "game_saver", root );
        }

        protected override void PostProcessAfterAllFiles() {
        }

    }
}
