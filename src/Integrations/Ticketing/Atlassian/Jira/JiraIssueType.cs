/*
 * Lists the issue types that a ticket in the ticketing integration can have.
 */
namespace zenraLix.Integrations.Ticketing.Atlassian.Jira
{
    /// <summary>
    /// Members take implicit values 0 to 4 in declaration order, so reordering them or inserting a
    /// new one changes any stored or serialized numbers.
    /// </summary>
    public enum JiraIssueType
    { 
        /// <summary>
        /// A bug that needs to be fixed.
        /// </summary>
        Bug, 
    
        /// <summary>
        /// A big user story that needs to be broken down.
        /// </summary>
        Epic, 
    
        /// <summary>
        /// A subtask for an existing item.
        /// </summary>
        Subtask, 
        
        /// <summary>
        /// A single user story.
        /// </summary>
        Story, 

        /// <summary>
        /// A task represents work that needs to be done.
        /// </summary>
        Task
    }
}
