/*
 * Pools version control clients in lists keyed by repository info, with all list changes made
 * under syncRoot. GetClientAsync reuses an idle, connected entry or creates one. When a version
 * control type allows only one connection, it disposes idle clients of that type and either queues
 * a wait on a busy one or throws. An entry counts as busy while its release time is
 * DateTime.MaxValue. ReleaseClient either stamps the current time or wakes the next queued waiter.
 * A timer disposes idle clients whose idle time passes IsExpired, and Shutdown disposes every
 * client.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Devart.Shell.Core.Extensions;

namespace U0 {
	internal class VersionControlClientManager: Devart.SytaTor.VersionControl.IVersionControlClientManager {
		/// <summary>
		/// Two infos are equal when their ToString results match, so dictionary keys group by
		/// string form and not by reference.
		/// </summary>
		private class RepositoryInfoComparer: System.Collections.Generic.IEqualityComparer<Devart.SytaTor.VersionControl.IRepositoryInfo> {
			private static readonly RepositoryInfoComparer instance = new RepositoryInfoComparer();

			public static RepositoryInfoComparer GetInstance() {
				return instance;
			}

			public bool Equals(Devart.SytaTor.VersionControl.IRepositoryInfo a, Devart.SytaTor.VersionControl.IRepositoryInfo b) {
				return System.String.Equals(a.ToString(), b.ToString());
			}

			public int GetHashCode(Devart.SytaTor.VersionControl.IRepositoryInfo info) {
				return info.ToString().GetHashCode();
			}
		}

		/// <summary>
		/// Every read and write of this map and its lists happens inside lock (syncRoot), including
		/// the timer tick.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<Devart.SytaTor.VersionControl.IRepositoryInfo, System.Collections.Generic.List<VersionControlClientManager.ClientEntry>> clients;
		private readonly System.Object syncRoot = new System.Object();
		private System.Windows.Forms.Timer cleanupTimer;
		public VersionControlClientManager() {
			this.clients = new System.Collections.Generic.Dictionary<Devart.SytaTor.VersionControl.IRepositoryInfo, System.Collections.Generic.List<VersionControlClientManager.ClientEntry>>(new VersionControlClientManager.RepositoryInfoComparer());
			// When InvokeRequired is true the timer is created through BeginInvoke, which does not
			// wait, so cleanupTimer is set only once that queued call runs.
			var a = new System.Action(this.StartCleanupTimer);
			if (Devart.Shell.ServiceManager.SyncInvoke.InvokeRequired) {
				Devart.Shell.ServiceManager.SyncInvoke.BeginInvoke(a, null);
			}
			else {
				a();
			}
		}

		/// <summary>
		/// The returned lease calls ReleaseClient on this manager when it is disposed, so callers
		/// hand the client back with using.
		/// </summary>
		public async System.Threading.Tasks.Task<Devart.SytaTor.ILease<Devart.SytaTor.VersionControl.IVersionControlClient>> LeaseClientAsync(Devart.SytaTor.VersionControl.IRepositoryInfo info, bool canWait = false, System.Threading.CancellationToken cancellation = default(System.Threading.CancellationToken)) {
			var lease = new VersionControlClientManager.ClientLease {
				Value = ( await this.GetClientAsync(@info, canWait, cancellation).ConfigureAwait(false) )
			};
			lease.SetManager(this);
			return lease;
		}

		public System.Threading.Tasks.Task<Devart.SytaTor.VersionControl.IVersionControlClient> GetClientAsync(Devart.SytaTor.VersionControl.IRepositoryInfo info, bool canWait = false, System.Threading.CancellationToken cancellation = default(System.Threading.CancellationToken)) {
			return System.Threading.Tasks.Task.Run<Devart.SytaTor.VersionControl.IVersionControlClient>(async delegate {
				VersionControlClientManager.ClientEntry entry = null;
				System.Threading.ManualResetEvent event0 = null;
				bool flag = false;
				lock (syncRoot) {
					entry = this.FindIdleEntry(info);
					// An idle entry that is no longer Connected is disposed and dropped so that a
					// new client is built in its place.
					if (entry != null && entry.GetClient().State != Devart.SytaTor.VersionControl.ClientState.Connected) {
						entry.GetClient().Dispose();
						this.clients[info].Remove(entry);
						entry = null;
					}

					if (entry == null) {
						// For single-connection types, the loop scans every key with the same
						// VersionControl value, not just this info.
						bool flag2 = !Devart.SytaTor.VersionControl.VersionControlUtils.IsMultipleConnectionsAllowed(info);
						if (flag2) {
							using (System.Collections.Generic.Dictionary<Devart.SytaTor.VersionControl.IRepositoryInfo, System.Collections.Generic.List<VersionControlClientManager.ClientEntry>>.Enumerator enumerator = this.clients.GetEnumerator())
							{
								while (enumerator.MoveNext()) {
									var current = enumerator.Current;
									bool flag3 = current.Key.VersionControl != info.VersionControl;
									if (!flag3) {
										// Walking backwards keeps the indexes of unvisited items
										// valid after RemoveAt.
										for (int i = current.Value.Count - 1; i >= 0; i--) {
											bool flag4 = current.Value[i].IsIdle();
											if (flag4) {
												current.Value[i].GetClient().Dispose();
												current.Value.RemoveAt(i);
											}
											else {
												bool flag5 = canWait;
												if (flag5) {
													// The waiter event is set by ReleaseClient when the
													// busy entry is released, and the entry is then
													// reused by this caller.
													current.Value[i].GetWaiters().Enqueue(event0 = new System.Threading.ManualResetEvent(false));
													entry = current.Value[i];
												}
												else {
													throw new Devart.SytaTor.VersionControl.VersionControlException("Can't create the parallel connection to " + Devart.SytaTor.VersionControl.VersionControlUtils.GetVersionControlTypeDisplayName(info.VersionControl));
												}
											}
										}
									}
								}
							}
						}

						bool flag6 = entry == null;
						if (flag6) {
							// The module is loaded before the factory creates a new client.
							Devart.Shell.ServiceManager.Modules.LoadModule(new System.Guid("C6FF565A-796B-4463-B8C5-266769FED4B0"));
							entry = new VersionControlClientManager.ClientEntry();
							entry.SetClient(Devart.SytaTor.VersionControl.VersionControlFactory.CreateClient(info));
							bool flag7 = !this.clients.ContainsKey(info);
							if (flag7) {
								this.clients[info] = new System.Collections.Generic.List<VersionControlClientManager.ClientEntry>();
							}

							this.clients[info].Add(entry);
							// Marks a client that is new, so it is connected after the lock is
							// left.
							flag = true;
						}
					}

					// Marking the entry busy inside the lock stops another caller from picking the
					// same entry before it is connected or handed over.
					entry.SetReleaseTime(System.DateTime.MaxValue);
				}

				try {
					// Waiting and connecting happen outside the lock, so other callers are not
					// blocked while this one waits.
					if (event0 != null) {
						await event0.GetTask();
						event0.Dispose();
					}
					else if (flag) {
						await entry.GetClient().ConnectAsync(cancellation);
					}

					// An entry taken from another key, or one whose connection check fails, is
					// disconnected and given a new client built for this info before it is
					// connected again.
					bool flag8 = !VersionControlClientManager.RepositoryInfoComparer.GetInstance().Equals(info, entry.GetClient().RepositoryInfo) || !await this.CheckConnectionAsync(entry.GetClient(), cancellation);
					if (flag8) {
						var oldInfo = entry.GetClient().RepositoryInfo;
						await entry.GetClient().DisconnectAsync();
						entry.SetClient(Devart.SytaTor.VersionControl.VersionControlFactory.CreateClient(info));
						lock (syncRoot) {
							System.Collections.Generic.List<VersionControlClientManager.ClientEntry> oldEntries;
							// The entry is moved from its old key's list to this info's list only
							// when the keys differ and it was found under the old key.
							if (!VersionControlClientManager.RepositoryInfoComparer.GetInstance().Equals(info, oldInfo) && this.clients.TryGetValue(oldInfo, out oldEntries) && oldEntries.Remove(entry)) {
								if (!this.clients.ContainsKey(info)) {
									this.clients[info] = new System.Collections.Generic.List<VersionControlClientManager.ClientEntry>();
								}

								this.clients[info].Add(entry);
							}
						}

						await entry.GetClient().ConnectAsync(cancellation);
					}
				}
				catch (System.Exception) {
					// On any failure the entry is removed from every list and disposed before the
					// exception is rethrown, so a broken client is never pooled.
					lock (syncRoot) {
						foreach (System.Collections.Generic.List<VersionControlClientManager.ClientEntry> list in this.clients.Values) {
							list.Remove(entry);
						}
					}

					entry.GetClient().Dispose();
					throw;
				}

				return entry.GetClient();
			});
		}

		/// <summary>
		/// The entry is found through client.RepositoryInfo, so the client must still be listed
		/// under that key. A client not found there is disposed and an ArgumentException is thrown.
		/// </summary>
		public void ReleaseClient(Devart.SytaTor.VersionControl.IVersionControlClient client) {
			Devart.ComponentModel.Argument.VerifyNotNull<Devart.SytaTor.VersionControl.IVersionControlClient>(client, "client");
			lock (syncRoot) {
				VersionControlClientManager.ClientEntry entry = null;
				bool flag = !this.clients.ContainsKey(client.RepositoryInfo) || (entry = this.clients[client.RepositoryInfo].Find((VersionControlClientManager.ClientEntry m) => m.GetClient() == client)) == null;
				if (flag) {
					client.Dispose();
					throw new System.ArgumentException("client wasn't created through the manager");
				}

				// With waiters queued, the release time stays MaxValue and the entry passes
				// straight to the first waiter, so the cleanup timer does not treat it as idle.
				bool flag2 = entry.GetWaiters().Count == 0;
				if (flag2) {
					entry.SetReleaseTime(System.DateTime.Now);
				}
				else {
					entry.GetWaiters().Dequeue().Set();
				}
			}
		}

		/// <summary>
		/// Only idle entries are closed, and busy ones stay listed. The key is removed once its
		/// list is empty, and disconnection runs after the lock is released.
		/// </summary>
		public async System.Threading.Tasks.Task CloseClientsAsync(Devart.SytaTor.VersionControl.IRepositoryInfo info) {
			System.Collections.Generic.IEnumerable<Devart.SytaTor.VersionControl.IVersionControlClient> clientsToClose = System.Linq.Enumerable.Empty<Devart.SytaTor.VersionControl.IVersionControlClient>();
			lock (syncRoot) {
				System.Collections.Generic.List<VersionControlClientManager.ClientEntry> entries;
				bool flag = this.clients.TryGetValue(info, out entries);
				if (flag) {
					for (int i = entries.Count - 1; i >= 0; i--) {
						bool flag2 = entries[i].IsIdle();
						if (flag2) {
							clientsToClose = System.Linq.Enumerable.Append(clientsToClose, entries[i].GetClient());
							entries.RemoveAt(i);
						}
					}

					bool flag3 = entries.Count == 0;
					if (flag3) {
						this.clients.Remove(info);
					}
				}
			}
			await System.Threading.Tasks.Task.WhenAll(System.Linq.Enumerable.Select(clientsToClose, (Devart.SytaTor.VersionControl.IVersionControlClient c) => c.DisconnectAsync()));
		}

		/// <summary>
		/// The Tick handler is detached and the timer disposed before the clients are disposed and
		/// the map cleared.
		/// </summary>
		internal void Shutdown() {
			this.cleanupTimer.Tick -= new System.EventHandler(this.OnCleanupTimerTick);
			this.cleanupTimer.Dispose();
			lock (syncRoot) {
				foreach (System.Collections.Generic.KeyValuePair<Devart.SytaTor.VersionControl.IRepositoryInfo, System.Collections.Generic.List<VersionControlClientManager.ClientEntry>> current in this.clients) {
					foreach (VersionControlClientManager.ClientEntry current2 in current.Value) {
						current2.GetClient().Dispose();
					}
				}

				this.clients.Clear();
			}
		}

		/// <summary>
		/// A client that is not Connected fails at once. Otherwise it is cast to
		/// VersionControlClientBase and the result of its Ana call is returned.
		/// </summary>
		private async System.Threading.Tasks.Task<bool> CheckConnectionAsync(Devart.SytaTor.VersionControl.IVersionControlClient client, System.Threading.CancellationToken cancellation) {
			bool flag = client.State == Devart.SytaTor.VersionControl.ClientState.Connected;
			bool result;
			if (flag) {
				result = await ((Devart.SytaTor.VersionControl.VersionControlClientBase) client).Ana(cancellation);
			}
			else {
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Command-line SVN and Git clients with an empty LocalFolder never expire. Every other
		/// client expires when idle time is strictly over 15 minutes, so an idle time of 16 minutes
		/// expires and exactly 15 does not.
		/// </summary>
		private bool IsExpired(Devart.SytaTor.VersionControl.IRepositoryInfo info, System.TimeSpan idleTime) {
			Devart.SytaTor.VersionControl.VersionControlType versionControl = info.VersionControl;
			bool flag = versionControl == Devart.SytaTor.VersionControl.VersionControlType.CommandLineSvn || versionControl == Devart.SytaTor.VersionControl.VersionControlType.CommandLineGit;
			if (flag) {
				bool flag2 = string.IsNullOrEmpty(info.LocalFolder);
				if (flag2) {
					return false;
				}
			}

			return idleTime > new System.TimeSpan(0, 15, 0);
		}

		private void OnCleanupTimerTick(object sender, System.EventArgs e) {
			lock (syncRoot) {
				foreach (System.Collections.Generic.KeyValuePair<Devart.SytaTor.VersionControl.IRepositoryInfo, System.Collections.Generic.List<VersionControlClientManager.ClientEntry>> current in this.clients) {
					for (int i = current.Value.Count - 1; i >= 0; i--) {
						// The IsIdle check comes first, so IsExpired is only called for entries
						// with a real release time.
						bool flag = current.Value[i].IsIdle() && this.IsExpired(current.Key, System.DateTime.Now - current.Value[i].GetReleaseTime());
						if (flag) {
							current.Value[i].GetClient().Dispose();
							current.Value.RemoveAt(i);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the first idle entry in the list for this info, or null when the info has no
		/// list or none of its entries are idle.
		/// </summary>
		private VersionControlClientManager.ClientEntry FindIdleEntry(Devart.SytaTor.VersionControl.IRepositoryInfo info) {
			System.Collections.Generic.List<VersionControlClientManager.ClientEntry> source;
			bool flag = !this.clients.TryGetValue(info, out source);
			VersionControlClientManager.ClientEntry result;
			if (flag) {
				result = null;
			}
			else {
				result = source.Find((VersionControlClientManager.ClientEntry entry) => entry.IsIdle());
			}

			return result;
		}

		private void StartCleanupTimer() {
			// The interval is 5 × 60 × 1000 = 300000 ms, so idle clients are checked every five
			// minutes.
			this.cleanupTimer = new System.Windows.Forms.Timer {
				Interval = 5 * 60 * 1000
			};
			this.cleanupTimer.Start();
			this.cleanupTimer.Tick += new System.EventHandler(this.OnCleanupTimerTick);
		}

		/// <summary>
		/// Holds the leased client and the manager that handed it out. Dispose calls that manager's
		/// ReleaseClient, which throws if the client is no longer listed.
		/// </summary>
		private class ClientLease: Devart.SytaTor.ILease<Devart.SytaTor.VersionControl.IVersionControlClient>, System.IDisposable {
			private Devart.SytaTor.VersionControl.IVersionControlClient value;
			public Devart.SytaTor.VersionControl.IVersionControlClient Value {
				get { return value; }
				set { this.value = value; }
			}

			private Devart.SytaTor.VersionControl.IVersionControlClientManager manager;
			public Devart.SytaTor.VersionControl.IVersionControlClientManager GetManager() {
				return manager;
			}

			public void SetManager(Devart.SytaTor.VersionControl.IVersionControlClientManager value) {
				manager = value;
			}

			public void Dispose() {
				this.GetManager().ReleaseClient(this.Value);
			}
		}

		/// <summary>
		/// The release time is DateTime.MaxValue while the entry is in use. GetClientAsync sets
		/// MaxValue under the lock as soon as it creates an entry, so the default value is never
		/// seen as idle by other callers.
		/// </summary>
		private class ClientEntry {
			/// <summary>
			/// FIFO queue of events, so callers waiting for a single-connection client are woken in
			/// the order they queued.
			/// </summary>
			private System.Collections.Generic.Queue<System.Threading.ManualResetEvent> waiters = new System.Collections.Generic.Queue<System.Threading.ManualResetEvent>();
			private System.DateTime releaseTime;
			public System.DateTime GetReleaseTime() {
				return releaseTime;
			}

			public void SetReleaseTime(System.DateTime value) {
				releaseTime = value;
			}

			private Devart.SytaTor.VersionControl.IVersionControlClient client;
			public Devart.SytaTor.VersionControl.IVersionControlClient GetClient() {
				return client;
			}

			public void SetClient(Devart.SytaTor.VersionControl.IVersionControlClient value) {
				client = value;
			}

			public bool IsIdle() {
				return this.GetReleaseTime() != System.DateTime.MaxValue;
			}

			public System.Collections.Generic.Queue<System.Threading.ManualResetEvent> GetWaiters() {
				return waiters;
			}

			public void SetWaiters(System.Collections.Generic.Queue<System.Threading.ManualResetEvent> value) {
				waiters = value;
			}
		}
	}
}
