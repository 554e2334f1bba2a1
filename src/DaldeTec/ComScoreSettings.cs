/*
 * Serialized read-only comScore credentials that ComScoreManager's Android static constructor
 * passes to the comScore Java class.
 */
using System;
using UnityEngine;

namespace DaldeTec
{
	[Serializable]
	public class ComScoreSettings
	{
		[SerializeField] private string mCustomerC2;
		[SerializeField] private string mPublisherSecret;
		
		public string CustomerC2 { get { return mCustomerC2; } }
		public string PublisherSecret { get { return mPublisherSecret; } }
   }
}
