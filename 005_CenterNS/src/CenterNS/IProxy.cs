/*
 * Groups the shop and user data models in Data, whose Init calls Shop.Init and then User.Init.
 * View finds the common UI panel under GameApp's transform.
 */
namespace CenterNS {
    public class Data {
        public ShopData Shop = new ShopData();
        public UserData User = new UserData();

        public void Init() {
            this.Shop.Init();
            this.User.Init();
        }

    }



    public class View {
        public UICommonPanel CommonPanel;
        public UISeachPanel SeachPanel;

        public void Init() {
            this.CommonPanel = new UICommonPanel(GameApp.Instance.transform.Find("GUIRoot/Canvas/UICommonPanel"));
        }
    }
}
