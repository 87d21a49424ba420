namespace AlvoRo
{
    /// <summary>
    /// A menu that fills the screen.
    /// </summary>
    public class CommonScreen : CommonMenu
    {
    }
}
