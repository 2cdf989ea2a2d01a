namespace Crashers
{
    // The factory of game objects created at run time, one for the whole game (EssentialSystemsInstaller);
    // nothing in the game asks it for an object yet.
    public class DynamicGameObjectFactory
    {
    }
}
