// A viewer's session: loads the Collada model named on the command line, shows what it holds,
// runs a few frames and exports the model to an .al file beside it.
namespace My3DGFXEngineWrapper.Example
{
    public static class Program
    {
        public static int Main(string[] someArguments)
        {
            if (!EngineWrapper.Create())
            {
                System.Console.WriteLine("the engine did not start");
                return 1;
            }
            EngineWrapper engine = EngineWrapper.GetInstance();
            engine.LoadModel(someArguments[0]);
            System.Console.WriteLine("vertices: " + engine.GetNumOfVertices());
            for (int i = 0; i < engine.GetNumOfAnimations(); i++)
            {
                engine.SetActiveAnimation(i);
                System.Console.WriteLine("animation " + engine.GetActiveAnimationName() + ": " + engine.GetActiveAnimationNrOfFrames() + " frames");
            }
            for (int i = 0; i < 3; i++)
            {
                engine.Update(16.0f);
                engine.Render();
            }
            string alPath = System.IO.Path.ChangeExtension(someArguments[0], ".al");
            engine.CreateALModel(alPath);
            System.Console.WriteLine("exported: " + alPath);
            EngineWrapper.ShutDown();
            return 0;
        }
    }
}
