/*
 * Declares GroupsEngine, a class with no members or behavior.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.PeopleService.v1.Data;


namespace IxleVio
{
    class GroupsEngine
    {
        
    }
}
