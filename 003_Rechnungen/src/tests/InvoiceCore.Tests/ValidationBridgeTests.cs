/*
 * xUnit tests that run ValidationBridge against sample files under the test output's
 * ValidationSamples folder. They check that Validate fills every outcome field and that
 * DescribeFindings returns lines.
 */
using System;
using System.IO;
using FluentAssertions;
using InvoiceCore;
using Xunit;

namespace Invoice.Tests;

public class ValidationBridgeTests
{
    private static readonly string ValidSample = Path.Combine(AppContext.BaseDirectory, "ValidationSamples", "valid-minimal.xml");
    private static readonly string InvalidSample = Path.Combine(AppContext.BaseDirectory, "ValidationSamples", "invalid-broken.xml");

    [Fact]
    public void Validate_returns_complete_result()
    {
        var outcome = ValidationBridge.Validate(ValidSample);
        outcome.Errors.Should().NotBeNull();
        outcome.ReportHtml.Should().NotBeNullOrWhiteSpace();
        outcome.Summary.Should().NotBeNullOrWhiteSpace();
        // Elapsed milliseconds can be zero on a fast run.
        outcome.DurationMs.Should().BeGreaterThanOrEqualTo(0);
    }

    [Fact]
    public void DescribeFindings_returns_nonempty()
    {
        var lines = ValidationBridge.DescribeFindings(ValidSample);
        lines.Should().NotBeEmpty();
        // Holds because the summary header line is always added first.
        lines.Should().NotContain(string.Empty);
    }

}
