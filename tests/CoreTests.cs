/*
 * Checks three framework pieces through their process-wide singletons: the contexts that
 * ContextBuilder fills and Context.GetInstance reads back, the log line a game start leaves in
 * Device.Logcat, and the ServiceLocator's handling of a service whose declared dependency was
 * never loaded. Context names carry a CoreTests prefix so these entries stay apart from the game's
 * own.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Context;
using BrataRen.Framework.Core;
using BrataRen.Framework.Services;
using StandIns;
using Xunit;

/// <summary>
/// xUnit runs the classes of one collection one after another, which these tests need because
/// Context, ServiceLocator and the engine are shared by the whole process.
/// </summary>
[Collection("Engine")]
public class CoreTests
{
    [Fact]
    public void ContextBuilderFillsWhatServicesRead()
    {
        var tokens = new Dictionary<string, string> { { "start", "TOKEN" } };
        // A true third argument to PutData makes the value read-only, as the replacement checks
        // below show, so RollbackTimeScaleValue goes in read-only.
        ContextBuilder.Create()
            .BeginContext("CoreTests.Analytics")
                .PutData("ApplicationId", "APP", false)
                .PutData("AdjustCustomEventTokenMap", tokens, false)
            .EndContext()
            .BeginContext("CoreTests.GDPR")
                .PutData("RollbackTimeScaleValue", 1f, true)
            .EndContext();

        var context = Context.GetInstance();
        Assert.True(context.HasContext("CoreTests.Analytics"));
        Assert.Equal("APP", context.GetData("CoreTests.Analytics", "ApplicationId"));
        // Same, not Equal: the context holds the dictionary it was given, not a copy.
        Assert.Same(tokens, context.GetData("CoreTests.Analytics", "AdjustCustomEventTokenMap"));
        // Keys are looked up per context: RollbackTimeScaleValue exists only under the GDPR
        // context.
        Assert.False(context.ContainsData("CoreTests.Analytics", "RollbackTimeScaleValue"));
        // An unknown context yields null rather than throwing.
        Assert.Null(context.GetData("CoreTests.Missing", "ApplicationId"));

        // A writable value is replaced, a read-only one keeps its first value.
        context.PutData("CoreTests.Analytics", "ApplicationId", "APP2", false);
        context.PutData("CoreTests.GDPR", "RollbackTimeScaleValue", 0f, false);
        Assert.Equal("APP2", context.GetData("CoreTests.Analytics", "ApplicationId"));
        Assert.Equal(1f, (float)context.GetData("CoreTests.GDPR", "RollbackTimeScaleValue"));
    }

    // The framework's log lines reach the device's log (logcat) on Android.
    [Fact]
    public void FrameworkLogReachesTheDeviceLog()
    {
        GameRunner.Start(NewDataFolder());
        // The "I/" prefix is logcat's info level and GGApp the tag.
        Assert.Contains(Device.Logcat, l => l.StartsWith("I/GGApp: ") && l.Contains("GGApp init completed"));
    }

    interface IMissingService : IService { }

    /// <summary>
    /// The attribute declares the dependency on IMissingService, which no service provides, so
    /// loading must fail.
    /// </summary>
    class DependentService : AbstractService, IService
    {
        [ServiceDependency(typeof(IMissingService))]
        private readonly IMissingService missing;

        public void Awake() { }
        public void Start() { }
        public void Destroy() { }
    }

    [Fact]
    public void MissingDependencyStopsTheBootWithItsName()
    {
        var e = Assert.Throws<GGException>(() => ServiceLocator.Instance.LoadServices(
            new Dictionary<Type, IService> { { typeof(DependentService), new DependentService() } }));
        Assert.Equal(GGCoreErrors.SERVICE_DEPENDENCY_NOT_INITIALIZED_OR_NOT_FOUND, e.ErrorCode);
        Assert.Contains(typeof(IMissingService).FullName, e.Message);
        // The failed load leaves the dependent service unregistered.
        Assert.False(ServiceLocator.Instance.HasService<DependentService>());
    }
}
