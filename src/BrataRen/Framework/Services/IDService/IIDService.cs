namespace BrataRen.Framework.Services.IDService
{
    /// <summary>A source of one kind of id that registers itself with the id service.</summary>
    public interface IIDProvider
    {
    }

    /// <summary>The player's ids on this device and on the platforms the game signs in to.</summary>
    public interface IIDService : IService
    {
    }
}
