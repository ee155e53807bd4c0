/*
 * Sends one Email message asynchronously through the implementation's own transport.
 */
using System.Threading.Tasks;

namespace zenraLix.Services.Contracts
{
    public interface IEmailService
    {
        Task SendEmailAsync(Email email);
    }
}
