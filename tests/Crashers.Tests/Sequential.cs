/*
 * Makes the test assembly run its tests one at a time and hooks a custom xUnit framework into the
 * run, whose assembly runner deletes the game's folder after the last test. TestRun only swaps in
 * Executor, Executor only swaps in Runner, and Runner adds the cleanup to xUnit's end-of-assembly
 * step.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

// The tests share the engine stand-in's static state (UnityEngine.StandIn.Player): they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
// The run removes its own folder (Game.Folder) once every test has run.
[assembly: TestFramework("Crashers.Tests.TestRun", "Crashers.Tests")]

namespace Crashers.Tests
{
	public class TestRun : XunitTestFramework
	{
		public TestRun(IMessageSink sink) : base(sink)
		{
		}

		protected override ITestFrameworkExecutor CreateExecutor(AssemblyName assemblyName)
		{
			return new Executor(assemblyName, SourceInformationProvider, DiagnosticMessageSink);
		}

		class Executor : XunitTestFrameworkExecutor
		{
			public Executor(AssemblyName name, ISourceInformationProvider info, IMessageSink sink) : base(name, info, sink)
			{
			}

			protected override async void RunTestCases(IEnumerable<IXunitTestCase> testCases, IMessageSink sink, ITestFrameworkExecutionOptions options)
			{
				// The runner is disposed only after RunAsync has finished every test case.
				using (var runner = new Runner(TestAssembly, testCases, DiagnosticMessageSink, sink, options))
					await runner.RunAsync();
			}
		}

		class Runner : XunitTestAssemblyRunner
		{
			public Runner(ITestAssembly assembly, IEnumerable<IXunitTestCase> testCases, IMessageSink diagnostics, IMessageSink sink, ITestFrameworkExecutionOptions options)
				: base(assembly, testCases, diagnostics, sink, options)
			{
			}

			protected override async Task BeforeTestAssemblyFinishedAsync()
			{
				// xUnit's own end-of-run work goes first; the recursive delete then removes the
				// folder with all its contents, and the check skips it when no test created the
				// folder.
				await base.BeforeTestAssemblyFinishedAsync();
				if (Directory.Exists(Game.Folder))
					Directory.Delete(Game.Folder, true);
			}
		}
	}
}
