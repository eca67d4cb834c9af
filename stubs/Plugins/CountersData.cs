// Stand-in for the FPS counter plugin's namespace, which three files import and nothing of which they use.
namespace CodeStage.AdvancedFPSCounter.CountersData
{
}
