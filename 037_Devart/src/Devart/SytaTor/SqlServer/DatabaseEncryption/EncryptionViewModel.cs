/*
 * Holds the choices for encrypting a database: algorithms, certificates, asymmetric keys and
 * flags. Flag setters raise PropertyChanged only on a real change, and the plain auto-properties
 * raise nothing. UseCertificate and UseAsymmetricKey share one field as opposites.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.SqlServer.DatabaseEncryption
{
	internal class EncryptionViewModel : INotifyPropertyChanged 
	{
		private bool useCertificate;
		private bool regenerate;
		private bool reencrypt;
		private bool encrypt;

		public EncryptionViewModel()
		{
			// Lists start empty so callers can fill them without null checks. Certificates and
			// AsymmetricKeys can only be filled from outside, never replaced.
			EncryptionAlgorithms = new List<AlgorithmViewModel>();
			Certificates = new List<string>();
			AsymmetricKeys = new List<string>();
		}

		public EncryptionState EncryptionState { get; set; }

		public AlgorithmViewModel SelectedEncryptionAlgorithm { get; set; }

		public bool RegenerateEncryptionKey
		{
			get
			{
				return regenerate;
			}
			set
			{
				// Setting the same value again raises no event.
				if (regenerate != value)
				{
					regenerate = value;
					OnPropertyChanged("RegenerateEncryptionKey");
				}
			}
		}

		public bool ReencryptEncryptionKey
		{
			get
			{
				return reencrypt;
			}
			set
			{
				if (reencrypt != value)
				{
					reencrypt = value;
					OnPropertyChanged("ReencryptEncryptionKey");
				}
			}
		}

		public bool UseCertificate
		{
			get
			{
				return useCertificate;
			}
			set
			{
				if (useCertificate != value)
				{
					useCertificate = value;
					OnPropertyChanged("UseCertificate");
				}
			}
		}

		public bool UseAsymmetricKey
		{
			get
			{
				// Setting UseAsymmetricKey to true while useCertificate is true stores false but
				// raises only "UseAsymmetricKey", and the reverse raises only "UseCertificate".
				return !UseCertificate;
			}
			set
			{
				if (!useCertificate != value)
				{
					useCertificate = !value;
					OnPropertyChanged("UseAsymmetricKey");
				}
			}
		}

		public string SelectedCertificate { get; set; }

		public string SelectedAsymmetricKey { get; set; }

		public List<AlgorithmViewModel> EncryptionAlgorithms { get; set; }

		public List<string> Certificates { get; private set; }

		public List<string> AsymmetricKeys { get; private set; }

		public bool EnableEncryption
		{
			get
			{
				return encrypt;
			}
			set
			{
				if (encrypt != value)
				{
					encrypt = value;
					OnPropertyChanged("EnableEncryption");
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string name)
		{
			// Nothing is raised when no handler is attached, and the argument carries the property
			// name as a string.
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(name));
		}
	}
}
