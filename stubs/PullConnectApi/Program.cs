// Starts the PullConnect API and identity server stand-in (see PullConnectApiStub) with appsettings.json.
Nortavik.Stubs.PullConnectApi.PullConnectApiStub.Build(args).Run();
