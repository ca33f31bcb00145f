/*
 * Empty body for a logout request, with no fields.
 */
using System;

namespace Lordemex.SharedLogic.Network.Dto.Auth
{
    [Serializable]
    public class LogoutRequestDto
    {
    }
}
