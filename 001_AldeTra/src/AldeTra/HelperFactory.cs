/*
 * Builds one ProfileHelper and one GameHelper over the same MossBA at construction, and the
 * profile and game properties return those same instances on every read.
 */
namespace AldeTra
{
    public class HelperFactory
    {

        private ProfileHelper profileHelper;
        private GameHelper gameHelper;

        public HelperFactory(MossBA moss)
        {
            profileHelper = new ProfileHelper(moss);
            gameHelper = new GameHelper(moss);
        }

        public ProfileHelper profile
        {
            get
            {
                return profileHelper;
            }
        }

        public GameHelper game
        {
            get
            {
                return gameHelper;
            }
        }
    }
}
