using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Norvonor.LPEngine;
using Norvonor.LPEngine.MVC;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts on an empty scene with a fixed random seed and reads what the console
    /// shows; the engine stand-in's scene is shared state, so tests run one at a time.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        private readonly TextWriter _console = Console.Out;
        private readonly StringWriter _output = new StringWriter();

        protected SceneTest()
        {
            Scene.Clear();
            UnityEngine.Random.InitState(1);
            Console.SetOut(_output);
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            GameManager.PAUSE.Resume(BaseViewContext.PAUSE_LOCK);
        }

        protected string[] Output
        {
            get { return _output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries); }
        }

        protected int Count(string line)
        {
            return Output.Count(printed => printed == line);
        }

        protected static void Step(int frames, float deltaTime)
        {
            for (int i = 0; i < frames; i++)
            {
                Scene.Step(deltaTime);
            }
        }
    }
}
