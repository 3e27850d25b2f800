/*
 * Carries event data for one error or retry transition. Sender, error scope and attempt number are
 * fixed at construction. State and action each have an overloaded setter, so a handler can change
 * them and the code raising the event can read the choice back.
 */
using System;

namespace Devart.Common
{
	internal class TransitionEventArgs : EventArgs
	{
		readonly object m_sender = null;
		readonly ErrorScope m_request;
		readonly int m_attemptNumber;
		ErrorAction m_state;
		RetryAction m_action;

		public TransitionEventArgs(object sender, ErrorScope request, RetryAction action, ErrorAction state, int attemptNumber)
		{
			this.m_sender = sender;
			this.m_state = state;
			this.m_attemptNumber = attemptNumber;
			this.m_request = request;
			this.m_action = action;
		}

		public object Sender()
		{
			return m_sender;
		}

		public ErrorScope Request()
		{
			return m_request;
		}

		public int AttemptNumber() 
		{
			return m_attemptNumber;
		}

		public ErrorAction State() 
		{
			return m_state;
		}

		public void State(ErrorAction value) 
		{
			m_state = value;
		}

		public RetryAction Action() 
		{
			return m_action;
		}

		public void Action(RetryAction value)
		{
			m_action = value;
		}
	} 
}
