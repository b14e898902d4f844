/*
 * Declares the UCPROG1 command set and the callback signatures for reporting validation
 * completion, transaction responses and command read results.
 */
namespace SELBERO.DTM.UCPROG1
{
	/// <summary>
	/// Incoming cmd attributes are matched against these names ignoring case; an unrecognized name
	/// leaves the transaction at NOP.
	/// </summary>
	public enum UCPROG1CMD 
	{ 
		NOP,STARTCOMM,DEF,ID,IDP,IDS,IDF,IDV,IDD,TAG,UC1,UC2,BW,CBT,SCT,RR,MM,TEM,DTC,
		EM,NED,OF1,ST1,SD11,SD12,SH11,SH12,BOF1,OD1,OF2,ST2,SD21,SD22,
		SH21,SH22,BOF2,OD2,OFA,NDE,FDE,SYNC,NSD,DTK,DTI,RD,FODH,FODS,FODE,FOM1H,
		FOM2H,FOM1S,FOM2S,FOM1E,FOM2E,FOMCH,FOMCS,FOMCE,FOMVH,FOMVS,FOMVE,LOC,DACL,DACH,DA,XPR,SCA,SCX,
		PD0,PDH,PT,PS,QA,QR,QF,TEMP_GET,EEP_GET,RADIO_OUT,NULL
	}

	public delegate void DelegateUCPROG1ValidateFinished(bool success);

	public delegate void DelegateOnTransactionResponse(UCPROG1TransactionInfo info);

	public delegate void DelegateOnCmdReadResponse(SELBERO.DTM.Cmds.UCPROG1BaseCmd cmd, bool success);
    
}
