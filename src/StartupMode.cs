/*
 * Lists the stages a runtime can be started in, plus a console mode.
 */
namespace Zenranix.RALMETIX
{
    public enum StartupMode
    {
        Development,
        Test,
        Acceptance,
        Production,
        Console
    }

}
