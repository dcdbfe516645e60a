/*
 * Plain holder for one alert's settings: an action id, the two cancel flags, an icon resource id,
 * a title, a message and the texts of positive, negative and neutral buttons; it has no logic, and
 * every value is stored and returned as given.
 */
namespace DortaZa
{
    public class AlertParams
    {
        private int alertActionId;
        public int AlertActionId
        {
            get { return alertActionId; }
            set { alertActionId = value; }
        }

        private bool alertIsCancelable;
        public bool AlertIsCancelable
        {
            get { return alertIsCancelable; }
            set { alertIsCancelable = value; }
        }

        /// <summary>
        /// Defaults to false here, whereas a new Alert starts with outside-touch cancel turned on.
        /// </summary>
        private bool alertCancelOnTouchOutside;
        public bool AlertCancelOnTouchOutside
        {
            get { return alertCancelOnTouchOutside; }
            set { alertCancelOnTouchOutside = value; }
        }

        /// <summary>
        /// Defaults to 0, while Alert.IconResource treats only -1 as no icon.
        /// </summary>
        private int alertIconResourceId;
        public int AlertIconResourceId
        {
            get { return alertIconResourceId; }
            set { alertIconResourceId = value; }
        }

        private string alertTitle;
        public string AlertTitle
        {
            get { return alertTitle; }
            set { alertTitle = value; }
        }

        private string alertMessage;
        public string AlertMessage
        {
            get { return alertMessage; }
            set { alertMessage = value; }
        }

        /// <summary>
        /// The three button texts stay null unless set; Alert exposes no property for button text.
        /// </summary>
        private string alertPositiveBtnText;
        public string AlertPositiveBtnText
        {
            get { return alertPositiveBtnText; }
            set { alertPositiveBtnText = value; }
        }

        private string alertNegativeBtnText;
        public string AlertNegativeBtnText
        {
            get { return alertNegativeBtnText; }
            set { alertNegativeBtnText = value; }
        }

        private string alertNeutralBtnText;
        public string AlertNeutralBtnText
        {
            get { return alertNeutralBtnText; }
            set { alertNeutralBtnText = value; }
        }

        /// <summary>
        /// Leaves every field at its type default: 0, false or null.
        /// </summary>
        public AlertParams()
        {
        }
    }
}
