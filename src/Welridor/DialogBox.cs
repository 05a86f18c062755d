namespace Welridor
{
    /// <summary>
    /// The same message box as AlertBox, under the name its callers use; it has an Instance of
    /// its own.
    /// </summary>
    public class DialogBox : AlertBox
    {
        public static new DialogBox Instance { get; private set; }

        protected override void Register()
        {
            Instance = this;
        }
    }
}
