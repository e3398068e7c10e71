// Stand-in for the models library of the application that loads WelteTra.Components: TranView
// only stores a transition's parameters and tests them for null, so the class has no members.
namespace MovieMaker.Models.JsonModels
{
    /// <summary>
    /// Parameters of a transition placed on a timeline track.
    /// </summary>
    public class AddTransitionContent
    {
    }
}
