using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Brimeto.Connect.Client;

namespace Brimeto.Connect.PSet.Client
{
    /// <summary>
    /// Provides helper methods for interacting with a client proxy implementing the 
    /// <see cref="IPSetClient"/> contract.
    /// </summary>
    public static class IPSetClientExtensions
    {
        #region Create Change Set Extension

        /// <summary>
        /// Extension for creating a PSetClient Change Set and then receiving a response via the 
        /// corresponding unified Task-based Asynchronous Pattern (TAP) operation exposed by the 
        /// <see cref="IPSetClient" /> interface.
        /// </summary>
        /// <param name="psetClient">The PSetClient to send the change set request to.</param>
        /// <param name="request">The <see cref="CreateChangeSetRequest" /> for creating the PSet Change Set.</param>
        /// <param name="syncResultHandler">
        /// The <see cref="Action{ChangeSetResponseInline}" /> handler that will be invoked when the 
        /// request is processed and the service returns a synchronous result of type 
        /// <see cref="ChangeSetResponseInline" />.
        /// </param>
        /// <param name="asyncResultHandler">
        /// The result <see cref="Action{ChangeSetResponseAccepted}" /> handler that will be invoked when the 
        /// request is processed and the service returns an asynchronous result of type 
        /// <see cref="ChangeSetResponseAccepted" />.
        /// </param>
        /// <param name="cancellationToken">The optional <see cref="CancellationToken" />.</param>
        /// <returns>A <see cref="Task" /> ref returned by the Asynchronous call.</returns>
        public static async Task CreateChangeSetAsync(
            this IPSetClient psetClient,
            CreateChangeSetRequest request,
            Action<ChangeSetResponseInline> syncResultHandler,
            Action<ChangeSetResponseAccepted> asyncResultHandler,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Both handlers are checked before any request is sent, so a missing handler fails the
            // call without creating a change set on the service.
            if (syncResultHandler == null)
            {
                throw new ArgumentNullException("syncResultHandler");
            }
            if (asyncResultHandler == null)
            {
                throw new ArgumentNullException("asyncResultHandler");
            }

            // The runtime type of the response decides which handler runs, and at most one handler
            // is invoked per call.
            PSetModel response = await psetClient.CreateChangeSetAsync(request, cancellationToken).ConfigureAwait(false);
            if (response is ChangeSetResponseInline)
            {
                syncResultHandler(response as ChangeSetResponseInline);
            }
            else if (response is ChangeSetResponseAccepted)
            {
                asyncResultHandler(response as ChangeSetResponseAccepted);
            }
            else
            {
                // Any other response type ends here, including a null response, since both type
                // checks are false for null. The status text passed is the enum name of
                // HttpStatusCode.NotImplemented.
                throw new InvalidServiceOperationException(HttpStatusCode.NotImplemented.ToString(), "Unexpected response type.");
            }
        }

        #endregion

        #region Definitions Extensions

        /// <summary>
        /// A <see cref="Task" />-based convenience extension call that lists all definitions for the given request 
        /// with all parameters. The service is repeatedly requested until responses without continuation token are 
        /// retrieved. For each intermediate request (if any), a result handler via <see cref="Action{DefinitionsPage}" />
        /// is invoked.
        /// </summary>
        /// <param name="psetClient">The PSetClient to send the list definition request to.</param>
        /// <param name="request">The <see cref="ListDefinitionsRequest" /> for listing all definitions.</param>
        /// <param name="resultPageProcessor">
        /// The result processor that will be invoked each time a batch of descriptors is retrieved.
        /// </param>
        /// <param name="cancellationToken">The optional <see cref="CancellationToken" />.</param>
        /// <returns>A <see cref="Task" /> ref returned by the Asynchronous call.</returns>
        public static async Task ListAllDefinitionsAsync(
            this IPSetClient psetClient,
            ListDefinitionsRequest request,
            Action<DefinitionsPage> resultPageProcessor,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Arguments are checked and the request validated before the first call, so invalid
            // input fails without contacting the service.
            if (psetClient == null)
            {
                throw new ArgumentNullException("psetClient");
            }
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            if (resultPageProcessor == null)
            {
                throw new ArgumentNullException("resultPageProcessor");
            }

            request.Validate();
            // Cancellation is checked once before the first request and again at the top of every
            // page. It therefore takes effect between pages as well as inside the client calls
            // that receive the token.
            cancellationToken.ThrowIfCancellationRequested();

            // Only the first call uses the caller's request. Every later page is fetched from the
            // continuation carried in the previous page's Next.
            var currentPage = await psetClient.ListDefinitionsAsync(request, cancellationToken).ConfigureAwait(false);
            // A null page ends the loop, so if the first call returns null the processor is never
            // invoked.
            while (currentPage != null)
            {
                cancellationToken.ThrowIfCancellationRequested();

                Task<DefinitionsPage> nextTask = null;
                // The next page's request starts before the current page is processed, so fetching
                // page n+1 overlaps the processor's work on page n. At most one request runs
                // ahead, and pages still reach the processor one at a time and in order.
                if (currentPage.Next != null)
                {
                    nextTask = psetClient.ListDefinitionsAsync(currentPage.Next, cancellationToken);
                }

                // The processor runs synchronously on whatever thread resumed after the await.
                // Because of ConfigureAwait(false), that need not be the caller's context.
                resultPageProcessor(currentPage);
                // The last page is the one whose Next is null. For example, three pages give three
                // processor calls and two follow-up requests.
                currentPage = nextTask != null ? await nextTask.ConfigureAwait(false) : null;
            }
        }

        #endregion

        #region Validate Schema Extension

        /// <summary>
        /// A <see cref="Task" />-based convenience extension call that validates data against schema using the 
        /// provided request for listing all definitions. The service is repeatedly requested until responses 
        /// without continuation token are retrieved. For each intermediate request (if any), a result handler via 
        /// <see cref="Action{ValidationResponsePage}" /> is invoked.
        /// </summary>
        /// <param name="psetClient">The PSetClient to send the validate against schema request to.</param>
        /// <param name="request">The <see cref="ValidateAgainstSchemaRequest" /> for validating against schema.</param>
        /// <param name="resultPageProcessor">
        /// The result processor that will be invoked each time a batch of descriptors is retrieved.
        /// </param>
        /// <param name="cancellationToken">The optional <see cref="CancellationToken" />.</param>
        /// <returns>A <see cref="Task" /> ref returned by the Asynchronous call.</returns>
        public static async Task ValidateAllAgainstSchemaAsync(
            this IPSetClient psetClient,
            ValidateAgainstSchemaRequest request,
            Action<ValidationResponsePage> resultPageProcessor,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (psetClient == null)
            {
                throw new ArgumentNullException("psetClient");
            }
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            if (resultPageProcessor == null)
            {
                throw new ArgumentNullException("resultPageProcessor");
            }

            // This uses the same paging scheme as ListAllDefinitionsAsync: validate, fetch the
            // first page, then follow Next with one request in flight ahead of the processor.
            request.Validate();
            cancellationToken.ThrowIfCancellationRequested();

            var currentPage = await psetClient.ValidateAgainstSchemaAsync(request, cancellationToken).ConfigureAwait(false);
            while (currentPage != null)
            {
                cancellationToken.ThrowIfCancellationRequested();

                Task<ValidationResponsePage> nextTask = null;
                if (currentPage.Next != null)
                {
                    // This request starts before the current page is handed to the processor, so
                    // the fetch overlaps its work.
                    nextTask = psetClient.ValidateAgainstSchemaAsync(currentPage.Next, cancellationToken);
                }

                resultPageProcessor(currentPage);
                // A null Next on the current page ends the loop once that page has been processed.
                currentPage = nextTask != null ? await nextTask.ConfigureAwait(false) : null;
            }
        }

        #endregion
        #region Definitions Extensions

        /// <summary>
        /// A <see cref="Task" />-based convenience extension call that lists all versions for a given definition
        /// The service is repeatedly requested until responses without continuation token are
        /// retrieved. For each intermediate request (if any), a result handler via <see cref="Action{DefinitionsPage}" />
        /// is invoked.
        /// </summary>
        /// <param name="psetClient">The PSetClient to send the list definition request to.</param>
        /// <param name="request">The <see cref="ListDefinitionVersionsRequest" /> for listing all versions of a definition.</param>
        /// <param name="resultPageProcessor">
        /// The result processor that will be invoked each time a batch of descriptors is retrieved.
        /// </param>
        /// <param name="cancellationToken">The optional <see cref="CancellationToken" />.</param>
        /// <returns>A <see cref="Task" /> ref returned by the Asynchronous call.</returns>
        public static async Task ListAllDefinitionVersionsAsync(
            this IPSetClient psetClient,
            ListDefinitionVersionsRequest request,
            Action<DefinitionsPage> resultPageProcessor,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (psetClient == null)
            {
                throw new ArgumentNullException(nameof(psetClient));
            }
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            if (resultPageProcessor == null)
            {
                throw new ArgumentNullException(nameof(resultPageProcessor));
            }

            // This uses the same scheme as the other listings: validation and the cancellation
            // check come before the first request is sent.
            request.Validate();
            cancellationToken.ThrowIfCancellationRequested();

            var currentPage = await psetClient.ListDefinitionVersionsAsync(request, cancellationToken).ConfigureAwait(false);
            while (currentPage != null)
            {
                cancellationToken.ThrowIfCancellationRequested();

                Task<DefinitionsPage> nextTask = null;
                if (currentPage.Next != null)
                {
                    // The next page is requested before the processor sees the current one,
                    // keeping one request ahead.
                    nextTask = psetClient.ListDefinitionVersionsAsync(currentPage.Next, cancellationToken);
                }

                resultPageProcessor(currentPage);
                currentPage = nextTask != null ? await nextTask.ConfigureAwait(false) : null;
            }
        }

        #endregion

        #region Properties Set Extensions

        /// <summary>
        /// A <see cref="Task" />-based convenience extension call that lists all properties Sets. The service is repeatedly requested 
        /// until responses without continuation token are retrieved. For each intermediate request (if any), a result handler 
        /// via <see cref="Action{PSetsPage}" /> is invoked.
        /// </summary>
        /// <param name="psetClient">The PSetClient to send the list properties set request to.</param>
        /// <param name="request">The <see cref="ListPSetsRequest" /> for listing all properties set.</param>
        /// <param name="resultPageProcessor">
        /// The result processor that will be invoked each time a batch of descriptors is retrieved.
        /// </param>
        /// <param name="cancellationToken">The optional <see cref="CancellationToken" />.</param>
        /// <returns>A <see cref="Task" /> ref returned by the Asynchronous call.</returns>
        public static async Task ListAllPSetsAsync(
            this IPSetClient psetClient,
            ListPSetsRequest request,
            Action<PSetsPage> resultPageProcessor,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (psetClient == null)
            {
                throw new ArgumentNullException(nameof(psetClient));
            }
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            if (resultPageProcessor == null)
            {
                throw new ArgumentNullException(nameof(resultPageProcessor));
            }

            // Validation runs on the caller's request, not on the copy sent below.
            request.Validate();
            cancellationToken.ThrowIfCancellationRequested();

            // A fresh request is built from only LibraryId, DefinitionId, Link and Deleted. Any
            // other property set on the caller's request is not sent, and the caller's object
            // itself is never passed to the client.
            var request2 = new ListPSetsRequest()
            {
                LibraryId = request.LibraryId,
                DefinitionId = request.DefinitionId,
                Link = request.Link,
                Deleted = request.Deleted
            };

            var currentPage = await psetClient.ListPSetsAsync(request2, cancellationToken).ConfigureAwait(false);
            while (currentPage != null)
            {
                cancellationToken.ThrowIfCancellationRequested();

                Task<PSetsPage> nextTask = null;
                if (currentPage.Next != null)
                {
                    // Later pages follow Next rather than the copied request, so the copy only
                    // shapes the first call.
                    nextTask = psetClient.ListPSetsAsync(currentPage.Next, cancellationToken);
                }

                resultPageProcessor(currentPage);
                currentPage = nextTask != null ? await nextTask.ConfigureAwait(false) : null;
            }
        }


        /// <summary>
        /// A <see cref="Task" />-based convenience extension call that lists all properties Sets. The service is repeatedly requested 
        /// until responses without continuation token are retrieved. For each intermediate request (if any), a result handler 
        /// via <see cref="Action{PSetsPage}" /> is invoked.
        /// </summary>
        /// <param name="psetClient">The PSetClient to send the list properties set request to.</param>
        /// <param name="request">The <see cref="ListPSetsOfLinkRequest" /> for listing all properties set.</param>
        /// <param name="resultPageProcessor">
        /// The result processor that will be invoked each time a batch of descriptors is retrieved.
        /// </param>
        /// <param name="cancellationToken">The optional <see cref="CancellationToken" />.</param>
        /// <returns>A <see cref="Task" /> ref returned by the Asynchronous call.</returns>
        public static async Task ListAllPSetsOfLinkAsync(
            this IPSetClient psetClient,
            ListPSetsOfLinkRequest request,
            Action<PSetsPage> resultPageProcessor,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (psetClient == null)
            {
                throw new ArgumentNullException(nameof(psetClient));
            }
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            if (resultPageProcessor == null)
            {
                throw new ArgumentNullException(nameof(resultPageProcessor));
            }

            request.Validate();
            cancellationToken.ThrowIfCancellationRequested();

            // Only Link and Deleted are carried into the request actually sent. Other properties
            // of the caller's request are dropped, and validation above ran on the original.
            var request2 = new ListPSetsOfLinkRequest()
            {
                Link = request.Link,
                Deleted = request.Deleted
            };

            var currentPage = await psetClient.ListPSetsOfLinkAsync(request2, cancellationToken).ConfigureAwait(false);
            while (currentPage != null)
            {
                cancellationToken.ThrowIfCancellationRequested();

                Task<PSetsPage> nextTask = null;
                if (currentPage.Next != null)
                {
                    // Started before the current page is processed, so the fetch of the next page
                    // overlaps the processor's work.
                    nextTask = psetClient.ListPSetsOfLinkAsync(currentPage.Next, cancellationToken);
                }

                resultPageProcessor(currentPage);
                currentPage = nextTask != null ? await nextTask.ConfigureAwait(false) : null;
            }
        }

        /// <summary>
        /// A <see cref="Task" />-based convenience extension call that lists all versions of a link's properties set.
        /// The service is repeatedly requested until responses without continuation token are retrieved. For each 
        /// intermediate request (if any), a result handler via <see cref="Action{PSetsPage}" /> is invoked.
        /// </summary>
        /// <param name="psetClient">The PSetClient to send the list properties set request to.</param>
        /// <param name="request">The <see cref="ListPSetVersionsRequest" /> for listing versions of a link's properties.</param>
        /// <param name="resultPageProcessor">
        /// The result processor that will be invoked each time a batch of descriptors is retrieved.
        /// </param>
        /// <param name="cancellationToken">The optional <see cref="CancellationToken" />.</param>
        /// <returns>A <see cref="Task" /> ref returned by the Asynchronous call.</returns>
        public static async Task ListAllPSetVersionsAsync(
            this IPSetClient psetClient,
            ListPSetVersionsRequest request,
            Action<PSetsPage> resultPageProcessor,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (psetClient == null)
            {
                throw new ArgumentNullException("psetClient");
            }
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            if (resultPageProcessor == null)
            {
                throw new ArgumentNullException("resultPageProcessor");
            }

            request.Validate();
            cancellationToken.ThrowIfCancellationRequested();

            // Unlike the two PSet listings above, the caller's request is sent as is, with no
            // copy.
            var currentPage = await psetClient.ListPSetVersionsAsync(request, cancellationToken).ConfigureAwait(false);
            while (currentPage != null)
            {
                cancellationToken.ThrowIfCancellationRequested();

                Task<PSetsPage> nextTask = null;
                if (currentPage.Next != null)
                {
                    nextTask = psetClient.ListPSetVersionsAsync(currentPage.Next, cancellationToken);
                }

                resultPageProcessor(currentPage);
                currentPage = nextTask != null ? await nextTask.ConfigureAwait(false) : null;
            }
        }

        #endregion

    }
}
