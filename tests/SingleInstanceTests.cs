using System;
using QuanoRex.Util;
using Xunit;

namespace Tests
{
	// Mono keeps named mutexes inside one process, so the rule is checked with two instances in this process.
	public class SingleInstanceTests
	{
		[Fact]
		public void OnlyTheFirstInstanceOwnsUntilItIsDisposed()
		{
			Guid guid = Guid.NewGuid();
			SingleInstance first = new SingleInstance(guid);
			SingleInstance second = new SingleInstance(guid);
			Assert.True(first.IsOwned());
			Assert.False(second.IsOwned());
			second.Dispose();
			first.Dispose();

			SingleInstance next = new SingleInstance(guid);
			Assert.True(next.IsOwned());
			next.Dispose();
		}

		[Fact]
		public void TheOwnerComesToFrontOnlyForItsOwnGuid()
		{
			Guid guid = Guid.NewGuid();
			SingleInstance owner = new SingleInstance(guid);
			int raised = 0;
			owner.windowToFrontEvent += delegate { raised++; };

			owner.BringToFront(Guid.NewGuid());
			Assert.Equal(0, raised);
			owner.BringToFront(guid);
			Assert.Equal(1, raised);
			owner.Dispose();
		}
	}
}
