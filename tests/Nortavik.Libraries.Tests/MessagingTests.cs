using Nortavik.Libraries.Tests;
using Nortavik.Messaging;
using Nortavik.PullConnect.Shared;
using Nortavik.PullConnect.Shared.JalvaVan.Events;

[assembly: EventMessages(EventTypePrefix = "Nortavik.Tests")]
[assembly: MessageTrailContext("Tests", typeof(TestFlow))]

namespace Nortavik.Libraries.Tests;

/// <summary>
/// The assembly attribute makes this enum the trail context "Tests", so steps read
/// "Tests.Received".
/// </summary>
public enum TestFlow
{
	Received,
	Handled
}

[EventMessage(EventType = "Custom.Event")]
public class AttributedEvent : EventMessage
{
}

public class PrefixedEvent : EventMessage
{
}

public class TestFailed : FailedEventMessageBase
{
}

public class MessagingTests
{
	[Fact]
	public void L1_EventTypeOfAPullConnectEvent()
	{
		// A PullConnect event type is the bare type name, without any prefix.
		Assert.Equal("JalvaVanSqlViewUploadCompleted", new JalvaVanSqlViewUploadCompleted().GetEventType());
	}

	[Fact]
	public void EventTypeTakesClassAttributeOverAssemblyPrefixOverTypeName()
	{
		// The class attribute wins. Without it, the assembly prefix, a dot and the type name are
		// used.
		Assert.Equal("Custom.Event", new AttributedEvent().GetEventType());
		Assert.Equal("Nortavik.Tests.PrefixedEvent", EventMessage.GetEventType(typeof(PrefixedEvent)));
		// A type that is not an EventMessage throws ArgumentOutOfRangeException.
		Assert.Throws<ArgumentOutOfRangeException>(() => EventMessage.GetEventType(typeof(string)));
	}

	[Fact]
	public void L2_MessageTrailOfAPullConnectMessage()
	{
		var properties = MessageProperties.Create("correlation", FlowIdentifier.Sam);
		var message = properties.Create<JalvaVanSqlViewUploadCompleted>();
		message.AddTrailStep(FlowIdentifier.JalvaVan);

		// Steps are joined by "/", each written as context, dot, step name.
		Assert.Equal("PullConnect.Sam/PullConnect.JalvaVan", message.GetTrailPath());
		Assert.True(message.HasTrailStep(FlowIdentifier.Sam));
		Assert.False(message.HasTrailStep(FlowIdentifier.Bag));
		Assert.True(message.TryGetCurrent(out FlowIdentifier current));
		Assert.Equal(FlowIdentifier.JalvaVan, current);
		var copied = message.ToMessageProperties();
		Assert.Equal("correlation", copied.CorrelationId);
		Assert.Equal(message.TrailSteps, copied.TrailSteps);
		// The copy gets an equal but separate list, so later steps on one do not change the other.
		Assert.NotSame(message.TrailSteps, copied.TrailSteps);
	}

	[Fact]
	public void TrailStepsSkipARepeatOfTheLastStepOnly()
	{
		var message = new PrefixedEvent();
		message.AddTrailStep(TestFlow.Received);
		// An immediate repeat is skipped. Received after Handled is kept, so only the last step is
		// compared.
		message.AddTrailStep(TestFlow.Received);
		message.AddTrailStep(TestFlow.Handled);
		message.AddTrailStep(TestFlow.Received);

		Assert.Equal("Tests.Received/Tests.Handled/Tests.Received", message.GetTrailPath());
	}

	[Fact]
	public void TrailStepsAreRefusedAcrossAssembliesAndParsedOnlyInTheirOwnContext()
	{
		var message = new PrefixedEvent();

		Assert.Equal(string.Empty, message.GetTrailPath());
		Assert.False(message.TryGetCurrent(out TestFlow _));
		// FlowIdentifier belongs to a context of another assembly, so adding it to this message
		// throws.
		Assert.Throws<InvalidOperationException>(() => message.AddTrailStep(FlowIdentifier.JalvaVan));
		message.AddTrailStep(TestFlow.Handled);
		// TryGetCurrent parses the last step only as an enum of its own context.
		Assert.False(message.TryGetCurrent(out FlowIdentifier _));
		Assert.True(message.TryGetCurrent(out TestFlow current));
		Assert.Equal(TestFlow.Handled, current);
	}

	[Fact]
	public void L3_FailedEventBookkeeping()
	{
		var inner = new ArgumentException("inner");
		var outer = new InvalidOperationException("outer", inner);
		Assert.True(outer.TryAddActivityId("outer-activity"));
		Assert.True(inner.TryAddActivityId("inner-activity"));
		var failed = new TestFailed();

		failed.Apply(outer);

		Assert.Equal("InvalidOperationException", failed.DataType);
		// DataType comes from the outermost exception, ActivityId from the innermost one that
		// carries one.
		Assert.Equal("inner-activity", failed.ActivityId);
		Assert.True(failed.TryGetMessages(out var messages));
		// Messages run from outer to inner as "Type: message".
		Assert.Equal(new[] { "InvalidOperationException: outer", "ArgumentException: inner" }, messages);
	}

	[Fact]
	public void FailedEventBookkeepingRules()
	{
		var exception = new InvalidOperationException("outer", new ArgumentException("inner"));
		// An empty activity id is refused and nothing is stored.
		Assert.False(exception.TryAddActivityId(string.Empty));
		Assert.False(exception.TryGetActivityId(out _));
		exception.TryAddActivityId("outer-activity");
		var failed = new TestFailed();

		failed.Apply(exception);
		Assert.Equal("outer-activity", failed.ActivityId);

		failed.Data = new List<string> { "one", "two" };
		Assert.True(failed.TryGetMessages(out var list));
		Assert.Equal(new[] { "one", "two" }, list);
		// Data that is not a list of strings makes TryGetMessages return false.
		failed.Data = 42;
		Assert.False(failed.TryGetMessages(out _));
	}
}
