/*
 * Hosts an SMTP relay service. It loads GaldeZa.json from the executable's own folder and builds
 * the Serilog logger from that configuration. It logs the relay and Exchange Online settings,
 * registers the SMTP hosted service with a singleton Graph-based forwarder and a singleton
 * authenticator, and runs the host until shutdown. Any exception from building or running the host
 * is logged with its whole inner-exception chain, and the logger is then flushed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using SmtpServer.Authentication;
using Serilog;
using GaldeZa.Services;
using System.Diagnostics;

internal class Program
{
    private static async Task Main(string[] args)
    {
        var builder = Host.CreateApplicationBuilder(args);

        // Load configuration
        var currentPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
        // The base path is the executable's folder, not the working directory, so the file is
        // found however the process is started. The file is required and this runs before the try
        // block, so a missing file stops startup before any logging is set up.
        builder.Configuration
            .SetBasePath(currentPath)
            .AddJsonFile("GaldeZa.json", optional: false, reloadOnChange: false);

        // Configure Serilog
        Log.Logger = new LoggerConfiguration()
            .ReadFrom.Configuration(builder.Configuration)
            .CreateLogger();

        // With no logger argument, AddSerilog uses the static Log.Logger, so it must be assigned
        // first, as above; injected ILogger<T> instances then write through it.
        builder.Services.AddSerilog();

        try
        {
            // Log configuration
            Log.Information("Forward Messages To Exchange Online:");
            Log.Information("  ClientId: {ClientId}", builder.Configuration["ExoAuth:ClientId"]);
            Log.Information("  TenantId: {TenantId}", builder.Configuration["ExoAuth:TenantId"]);
            Log.Information("  FromAddress: {FromAddress}", builder.Configuration["ExoAuth:FromAddress"]);
            Log.Information("  FromDisplayName: {FromDisplayName}", builder.Configuration["ExoAuth:FromDisplayName"]);

            // Log SMTP Relay configuration
            var allowedIPs = builder.Configuration.GetSection("SmtpRelay:AllowedIPs").Get<string[]>() ?? Array.Empty<string>();
            Log.Information("Allowed IPs/Networks: {AllowedIPs}", string.Join(", ", allowedIPs));

            var users = builder.Configuration.GetSection("SmtpRelay:Users").Get<List<SmtpUser>>() ?? new List<SmtpUser>();
            // Only usernames are logged; the passwords from the same section are not written.
            Log.Information("Auth Users: {Users}", string.Join(", ", users.Select(u => u.Username)));

            // Add services
            builder.Services.AddHostedService<SmtpServerService>();
            builder.Services.AddSingleton<IEmailForwarder, ExoEmailForwarder>();
            builder.Services.AddSingleton<IUserAuthenticator, SmtpAuthenticationHandler>();

            var host = builder.Build();
            await host.RunAsync();
        }
        catch (Exception ex)
        {
            Log.Fatal(ex, "Application terminated unexpectedly");
            var exception = ex;
            int level = 0;
            // Walks from the caught exception inward, with level 0 as the outermost, so wrapped
            // causes such as the forwarder's inner Graph errors are logged as well.
            while (exception != null)
            {
                Log.Fatal("Exception Level {Level}:\nType: {Type}\nMessage: {Message}\nStackTrace:\n{StackTrace}\n",
                    level++, exception.GetType().Name, exception.Message, exception.StackTrace);
                exception = exception.InnerException;
            }
        }
        finally
        {
            // Writes any buffered events before the process exits, on both normal and failed runs.
            Log.CloseAndFlush();
        }
    }
}
