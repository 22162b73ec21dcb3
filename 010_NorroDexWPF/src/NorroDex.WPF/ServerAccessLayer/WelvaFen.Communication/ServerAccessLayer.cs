/*
 * Builds one WelvaFenServer for the given server path and hands that single instance to every
 * controller. As a result, all controllers share one auth token, one server address and one
 * faulty-connection flag. Code elsewhere reaches this object through Global.ServerAccessLayer.
 */
namespace WelvaFen.Communication
{
    public class ServerAccessLayer
    {
        public AccountController Account;
        public ContactsController Contacts;
        public ContactsFullStatesController ContactsFullStates;
        public MyFullStateController MyFullState;
        public CrunchController Crunch;
        public AlphaController Alpha;
        public ActionController Action;
        public UserPreferencesController UserPreferences;

        public BusinessPopupController BusinessPopup { get; set; }

        public IWelvaFenServer WelvaFenServer;

        public ServerAccessLayer(string serverPath)
        {
            // The server must exist before the controllers, since each constructor stores the
            // reference it is given.
            WelvaFenServer = new WelvaFenServer(serverPath);
            Contacts = new ContactsController(WelvaFenServer);
            Account = new AccountController(WelvaFenServer);
            ContactsFullStates = new ContactsFullStatesController(WelvaFenServer);
            MyFullState = new MyFullStateController(WelvaFenServer);
            Crunch = new CrunchController(WelvaFenServer);
            Alpha = new AlphaController(WelvaFenServer);
            Action = new ActionController(WelvaFenServer);
            UserPreferences = new UserPreferencesController(WelvaFenServer);
            BusinessPopup = new BusinessPopupController(WelvaFenServer);
        }
    }
}
