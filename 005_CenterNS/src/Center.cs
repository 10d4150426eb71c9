/*
 * Static hub that creates one Controller, Data and View when the type loads; Init initializes all
 * three, while UnInit and Update reach only Controller.
 */
using CenterNS;
public static class Center
{
    public static void Init()
    {
        Controller.Init();
        Data.Init();
        View.Init();
    }

    public static void UnInit()
    {
        Controller.UnInit();
    }

    public static void Update()
    {
        Controller.Update();
    }

    public static Controller Controller = new Controller();
    public static Data Data = new Data();
    public static View View = new View();
}
