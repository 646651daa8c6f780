/*
 * Names the predefined list types a list can be based on, from generic lists and libraries to XML
 * forms.
 */
namespace SPVisualDev
{
    internal enum PredefinedListTypeEnum
    {
        GenericList,
        DocumentLibrary,
        Survey,
        Links,
        Announcements,
        Contacts,
        Events,
        Tasks,
        DiscussionBoard,
        PictureLibrary,
        WebPageLibrary,
        CustomGrid,
        GanttTasks,
        IssueTracking,
        XMLForm,

    }
}
