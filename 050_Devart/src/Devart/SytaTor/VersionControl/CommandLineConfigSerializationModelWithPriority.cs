using System;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Devart.SytaTor.VersionControl
{
	/// <summary>
	/// Shares the CommandLineConfig root name, so saved XML keeps the same root element as the base
	/// model.
	/// </summary>
	[Serializable]
	[XmlRoot( "CommandLineConfig" )]
	public class CommandLineConfigSerializationModelWithPriority : CommandLineConfigSerializationModel
	{
		private string priority;

		public string Priority
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.priority;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.priority = value;
			}
		}

		/// <summary>
		/// Copies the properties of this instance, including the priority, to the specified configuration.
		/// </summary>
		/// <param name="config">The configuration that receives the values.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override void CopyToConfig(CommandLineConfig config)
		{
			base.CopyToConfig(config ); 
			// Runs after the base copy, so this value overwrites any Priority the base call may
			// have set; a null Priority is copied as null.
			config.Priority = this.Priority; 
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CommandLineConfigSerializationModelWithPriority()
		{
		}
	}
} 
