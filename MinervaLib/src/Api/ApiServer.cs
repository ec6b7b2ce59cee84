namespace Api
{
	public static class ApiServer
	{
		/// <summary>
		/// Shared by every Api.Client, so the queries of the whole program are spaced out.
		/// </summary>
		public static QueryInterval MinTimeBetweenQueries { get; } = new QueryInterval(TimeSpan.FromMilliseconds(50));

		public class QueryInterval
		{
			private readonly TimeSpan m_interval;
			private readonly object m_lock = new object();
			private DateTime m_nextQueryTime = DateTime.MinValue;

			public QueryInterval(TimeSpan interval)
			{
				m_interval = interval;
			}

			/// <summary>
			/// Waits until the interval has passed since the previous query. Each caller takes the
			/// next free slot, so concurrent callers are spaced out too.
			/// </summary>
			public Task Await()
			{
				TimeSpan wait;
				lock (m_lock)
				{
					var now = DateTime.UtcNow;
					var queryTime = m_nextQueryTime > now ? m_nextQueryTime : now;
					m_nextQueryTime = queryTime + m_interval;
					wait = queryTime - now;
				}
				return wait > TimeSpan.Zero ? Task.Delay(wait) : Task.CompletedTask;
			}
		}
	}
}
