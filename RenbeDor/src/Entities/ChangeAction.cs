/*
 * Names each action a change can take on the project, database, sandbox or shadow. Each
 * Description attribute holds the text shown for that action.
 */
using System.ComponentModel;

namespace RenbeDor.Entities
{
	public enum ChangeAction
	{
		[Description ("Add to Project")]
		AddToProject,
		[Description("Modify in Project")]
		ModifyInProject,
		[Description("Delete from Project")]
		DeleteFromProject,
		[Description("Add to Database")]
		AddToDatabase,
		[Description("Modify in Database")]
		ModifyInDatabase,
		[Description("Delete from Database")]
		DeleteFromDatabase,
		[Description("Update in Project")]
		UpdateInProject,
		[Description("Deploy to Sandbox")]
		DeployToSandbox,
		[Description("Deploy to Shadow")]
		DeployToShadow,
		[Description("Remove from Sandbox")]
		RemoveFromSandbox,
		[Description("Remove from Shadow")]
		RemoveFromShadow,
		/// <summary>
		/// None carries the description "None", unlike ProgressStage.None, whose description is
		/// empty.
		/// </summary>
		[Description("None")]
		None
	}
}
