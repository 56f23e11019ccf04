/*
 * Builds the web host from the ABP module tree rooted at adminpanelHostModule, then initialises
 * and runs it.
 */
using Microsoft.AspNetCore.Builder;
using gardenor.lims.adminpanel.Host;

var builder = WebApplication.CreateBuilder(args);
await builder.Services.AddApplicationAsync<adminpanelHostModule>();

var app = builder.Build();
await app.InitializeApplicationAsync();
await app.RunAsync();

public partial class Program;
